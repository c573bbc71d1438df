/*
 * Confirmation popup with two text lines that runs a caller-supplied callback on accept; SetInfo
 * has to be called before the accept button is pressed, and accepting does not close the popup
 * itself.
 */
using System;
using TMPro;

namespace GameCore
{
public class ConfirmationPopup : Popup
{
    [UnityEngine.SerializeField]
    private TextMeshProUGUI primaryText;
    [UnityEngine.SerializeField]
    private TextMeshProUGUI secondaryText;

    private Action onAcceptAction;

    public void OnAcceptButtonPressed()
    {
        onAcceptAction();
    }

    public void SetInfo(string primary, string secondary, Action onAccept)
    {
        primaryText.text = primary;
        secondaryText.text = secondary;
        onAcceptAction = onAccept;
    }
}
}
