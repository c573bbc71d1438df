using UnityEngine;

namespace GameCore
{
/// <summary>
/// Экран боя: называет диалог уровня и открывает окна конца игры и нового гена.
/// </summary>
public class GameScreen : BaseScreen
{
    public GameCurrentState State;
    [SerializeField] private DialogueController dialogueController;
    [SerializeField] private GameObject endGamePopupPrefab;
    [SerializeField] private GameObject alertPopupPrefab;

    void Start()
    {
        dialogueController.SetDilogName("Level" + (State.curLevel + 1));
    }

    public void OnGameEnded(bool win)
    {
        OpenPopup<EndGamePopup>(endGamePopupPrefab).SetPupapData(0, win);
    }

    public void OpenPopupNewGen(string text)
    {
        OpenPopup<AlertPopup>(alertPopupPrefab).SetText(text);
    }
}
}
