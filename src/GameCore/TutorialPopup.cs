using UnityEngine;
using UnityEngine.UI;

namespace GameCore
{
/// <summary>
/// Окно диалога перед боем: «Играть» закрывает его и запускает отсчёт.
/// </summary>
public class TutorialPopup : Popup
{
    [SerializeField] private CartoonDOTweenCountdown countdown;

    public void OnPlayButtonPressed()
    {
        Close();
        countdown.StartCartoonCountdown();
    }
}

public class AnimatedButton : Button
{
}
}
