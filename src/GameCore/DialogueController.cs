/*
 * Plays a branching dialogue on a screen. Start hides the panel and, after 0.2 s, loads the
 * DialogueSystem asset named by SetDilogName from Resources/Dialogues and starts dialogue "0".
 * Each line is typed letter by letter, and text between two № signs is replaced by that named
 * field of the game screen's state. ContinueDialogue either finishes the typing at once or moves
 * to the line's linked dialogue or the next line, while choice strings like "label=>target" become
 * buttons that can jump, set state or exit. When lines run out the panel hides and, a second
 * later, the tutorial popup's play action runs.
 */
using GameCore;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;

namespace GameCore
{
public class DialogueController : BaseScreen
{
    [Header("UI References")]
    [SerializeField] private GameObject dialoguePanel;
    [SerializeField] private Image avatarImage;
    [SerializeField] private TextMeshProUGUI characterNameText;
    [SerializeField] private TextMeshProUGUI dialogueText;
    [SerializeField] private TextMeshProUGUI locationName;
    [SerializeField] private GameObject continueButton;
    [SerializeField] private Transform choicesContainer;
    [SerializeField] private GameObject choiceButtonPrefab;
    [SerializeField] private Animator avatarAnimator; // Опционально
    [SerializeField] private TutorialPopup popup;
    [Header("Settings")]
    [SerializeField] private DialogueSystem dialogueData;
    public Image bg;


    [Header("Events")]
    public UnityEvent onDialogueStart;
    public UnityEvent onDialogueEnd;
    public UnityEvent<string> onDialogueLineStart; // Параметр: ID персонажа

    // Текущее состояние
    private Dialogue currentDialogue;
    private int currentLineIndex;
    /// <summary>
    /// True only while TypeText is running; ContinueDialogue uses it to choose between revealing
    /// the whole line and advancing.
    /// </summary>
    private bool isTyping;
    private Coroutine typingCoroutine;
    private DialogueCharacter currentCharacter;
    /// <summary>
    /// Buttons built by ShowChoices, kept so that ClearChoices can destroy them before the next
    /// line is shown.
    /// </summary>
    List<GameObject> currentChoiceButtons = new List<GameObject>();
    /// <summary>
    /// Seconds waited after each ordinary letter; punctuationPause replaces it after '.', '!', '?'
    /// and ','.
    /// </summary>
    [SerializeField] private float textSpeed = 0.05f;
    [SerializeField] private float punctuationPause = 0.2f;
    [SerializeField]
    private GameScreen gameScreen;
    private string dialogName;
    void Start()
    {
  
        if (dialoguePanel != null)
        {
            dialoguePanel.SetActive(false);
        }
        StartCoroutine(startDialog());
    }
    public void SetDilogName(string dilogName)
    {
        this.dialogName = dilogName;
    }
    /// <summary>
    /// Loads the asset as a side effect and always answers "0", so every run starts from the
    /// dialogue with ID "0" of the loaded asset.
    /// </summary>
    private string GetRelevantEventDiaologId()
    {
        dialogueData = Resources.Load<DialogueSystem>("Dialogues/" + dialogName);
        return "0";
    }


    /// <summary>
    /// SetDilogName has to be called before this 0.2 s wait ends, since the asset name is read only
    /// afterwards.
    /// </summary>
    IEnumerator startDialog()
    {
        yield return new WaitForSeconds(0.2f);
        StartDialogue(GetRelevantEventDiaologId());
    }

    // Запуск диалога по ID
    public void StartDialogue(string dialogueID)
    {
        currentDialogue = dialogueData.GetDialogue(dialogueID);

        if (currentDialogue != null && currentDialogue.bgSprites.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so with three sprites the
            // index is 0, 1 or 2.
            bg.sprite = currentDialogue.bgSprites[Random.Range(0, currentDialogue.bgSprites.Count)];
            bg.color = new Color32(255, 255, 255, 255);
        }
        else
        {
            bg.color = new Color32(0, 0, 0, 0);
        }
            // A missing ID or an empty line list goes straight to EndDialogue without ever showing
            // the panel.
            if (currentDialogue == null || currentDialogue.lines.Count == 0)
        {
            EndDialogue();
            return;
        }

        currentLineIndex = 0;
        dialoguePanel.SetActive(true);
        onDialogueStart?.Invoke();
        DisplayCurrentLine();
    }
   

    // Показать текущую реплику
    void DisplayCurrentLine()
    {
        // Advancing past the last line ends the dialogue here; with 3 lines, index 3 ends it.
        if (currentDialogue is null || currentLineIndex >= currentDialogue.lines.Count)
        {
            EndDialogue();
            return;
        }

        DialogueLine line = currentDialogue.lines[currentLineIndex];
        currentCharacter = dialogueData.GetCharacter(line.characterID);

        // Очистка старых вариантов ответов
        ClearChoices();

        // Обновление UI
        if (currentCharacter != null)
        {
            if (avatarImage != null && currentCharacter.avatar != null)
            {
                avatarImage.sprite = currentCharacter.avatar;
            }
            if (characterNameText != null)
            {
                characterNameText.text = LocalizationManager.Instance.GetLocalizedValue(currentCharacter.characterName);
            }

            // Установка аниматора (если есть)
            if (avatarAnimator != null && currentCharacter.animController != null)
            {
                avatarAnimator.runtimeAnimatorController = currentCharacter.animController;
            }
        }

        // Вызов события
        onDialogueLineStart?.Invoke(line.characterID);

        // Анимация текста
        string textToAnimate = LocalizationManager.Instance.GetLocalizedValue(line.localizationKey);
        // Stops the previous typing coroutine so that two of them never append to the same label.
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
        }
        typingCoroutine = StartCoroutine(TypeText(textToAnimate));

        // Показать варианты ответов (если есть)
        if (line.choices != null && line.choices.Count > 0)
        {
            // Lines with choices are advanced only through a choice button, so the continue button
            // stays hidden for them.
            ShowChoices(line.choices);
            continueButton.SetActive(false);
        }
        else
        {
            continueButton.SetActive(true);
        }
    }

    // Анимация печати текста
    IEnumerator TypeText(string text)
    {
        // Placeholders use a pair of № signs: with coins at 10, "You have №coins№!" types "You
        // have ", appends "10" in one step without a delay, then types "!". Letters between the
        // signs are collected as the field name and never shown.
        isTyping = true;
        dialogueText.text = "";
        continueButton.SetActive(false);
        bool firstSpecLetter = false;
        string specLetterName = "";
        foreach (char letter in text.ToCharArray())
        {
            if (letter == '№')
            {
                if (firstSpecLetter)
                {
                    firstSpecLetter = false;
                    dialogueText.text += gameScreen.State.GetState(specLetterName);
                    specLetterName = "";
                }
                else
                {
                    firstSpecLetter = true;
                }
                continue;
            }

                if (firstSpecLetter) { specLetterName += letter; continue;}

            dialogueText.text += letter;

            // Пауза после знаков препинания
            if (letter == '.' || letter == '!' || letter == '?' || letter == ',')
            {
                yield return new WaitForSeconds(punctuationPause);
            }
            else
            {
                yield return new WaitForSeconds(textSpeed);
            }
        }

        isTyping = false;
        // The continue button hidden at the start comes back only for lines without choices,
        // matching DisplayCurrentLine.
        if (currentDialogue.lines[currentLineIndex].choices == null || currentDialogue.lines[currentLineIndex].choices.Count == 0)
            continueButton.SetActive(true);
    }
    // Показать варианты ответа
    void ShowChoices(List<string> choices)
    {
        

        for (int i = 0; i < choices.Count; i++)
        {
            GameObject choiceButton = Instantiate(choiceButtonPrefab, choicesContainer);
            TMP_Text choiceText = choiceButton.GetComponentInChildren<TMP_Text>();

            // Only the part before "=>" is shown, as a localization key; the target part is parsed
            // later by OnChoiceSelected. A choice without "=>" shows the whole string.
            string[] splitString = choices[i].Split("=>");
            choiceText.text = LocalizationManager.Instance.GetLocalizedValue(splitString[0]);

            // Сохраняем индекс выбора в локальную переменную для замыкания
            int choiceIndex = i;
            choiceButton.GetComponent<AnimatedButton>().onClick.AddListener(() => OnChoiceSelected(choiceIndex));

            currentChoiceButtons.Add(choiceButton);
        }
    }

    // Очистка вариантов ответов
    void ClearChoices()
    {
        foreach (GameObject choice in currentChoiceButtons)
        {
            Destroy(choice);
        }
        currentChoiceButtons.Clear();
    }

    // Обработка кнопки "Далее"
    public void ContinueDialogue()
    {
        // A press during typing only reveals the full line; a second press advances.
        if (isTyping)
        {
            // Пропустить анимацию текста
            if (typingCoroutine != null)
            {
                StopCoroutine(typingCoroutine);
            }
            DialogueLine line = currentDialogue.lines[currentLineIndex];
            string textToAnimate = LocalizationManager.Instance.GetLocalizedValue(line.localizationKey);
            // Does TypeText's № substitution in one step; the lazy match pairs the signs left to
            // right, so "№a№ and №b№" replaces both fields.
            dialogueText.text = System.Text.RegularExpressions.Regex.Replace(textToAnimate, "№(.*?)№", m => gameScreen.State.GetState(m.Groups[1].Value));
            isTyping = false;
            if (line.choices == null || line.choices.Count == 0)
                continueButton.SetActive(true);
            return;
        }

        // Переход к следующей реплике
        DialogueLine curentLine = currentDialogue.lines[currentLineIndex];

        {
            // A nextDialogueID, possibly written earlier by OnChoiceSelected, takes priority over
            // moving to the next line of the current dialogue.
            if (!string.IsNullOrEmpty(curentLine.nextDialogueID))
            {
                StartDialogue(curentLine.nextDialogueID);
            }
            else
            {
                currentLineIndex++;
                DisplayCurrentLine();
            }
        }
    }

    // Обработка выбора варианта
    void OnChoiceSelected(int choiceIndex)
    {

        // Choice targets after "=>" take three forms: "Yes=>5" jumps to dialogue 5, "Leave=>№Exit"
        // exits, and "Buy=>№8SetParam:coins=-3" passes coins and -3 to SetState, then jumps to 8.
        // Text between "=>" and the first № is ignored, and with nothing before "SetParam:" the
        // line keeps its previous nextDialogueID.
        DialogueLine line = currentDialogue.lines[currentLineIndex];
       
        if (choiceIndex < line.choices.Count)
        {
            string[] splitString = line.choices[choiceIndex].Split("=>");
            // A choice with no "=>" leaves nextDialogueID as it was.
            if (splitString.Length == 2)
            {
                string[] splitParam = splitString[1].Split("№");
                if (splitParam.Length == 2)
                {
                    if (splitParam[1] == "Exit")
                    {
                        line.nextDialogueID = "№Exit";
                    }
                    else
                    {
                        string[] splitActionParam = splitParam[1].Split("SetParam:");
                        if (splitActionParam.Length == 2)
                        {
                            string[] splitSetParamParam = splitActionParam[1].Split("=");
                            gameScreen.State.SetState(splitSetParamParam[0],splitSetParamParam[1]);
                            if (splitActionParam[0] != "")
                            {
                                line.nextDialogueID = splitActionParam[0];
                            }

                        }
                        else
                        {
                            line.nextDialogueID = splitActionParam[0];
                        }
                    }
                }
                else //просто возможность перейти у другой ID
                {
                    line.nextDialogueID = splitString[1];
                }
            }
            Debug.Log("Player selected: " + splitString[0]);
           
            // Переход по связанному диалогу
            if (!string.IsNullOrEmpty(line.nextDialogueID))
            {
                // The "№Exit" marker runs the tutorial popup's play action at once, without the
                // one-second delay of EndDialogue.
                if (line.nextDialogueID == "№Exit")
                {
                    popup.OnPlayButtonPressed();
                }
                else
                {
                    StartDialogue(line.nextDialogueID);
                }
            }
            else
            {
                currentLineIndex++;
                DisplayCurrentLine();
            }
        }
    }

    // Завершение диалога
    public void EndDialogue()
    {
        // Reached from StartDialogue, DisplayCurrentLine and SkipDialogue; each call schedules its
        // own delayed popup action.
        dialoguePanel.SetActive(false);
        ClearChoices();
        onDialogueEnd?.Invoke();
        StartCoroutine(OpenWinPopupAsync());
    }

    // Пропуск диалога
    public void SkipDialogue()
    {
        EndDialogue();
    }


    IEnumerator OpenWinPopupAsync()
    {
        yield return new WaitForSeconds(1);
        popup.OnPlayButtonPressed();
    }

    // Для тестирования в редакторе
    [ContextMenu("Test Dialogue")]
    public void TestDialogue()
    {
        // Editor test hook: starts the first dialogue of whatever asset is currently assigned,
        // without the Resources load.
        if (dialogueData != null && dialogueData.dialogues.Count > 0)
        {
            StartDialogue(dialogueData.dialogues[0].dialogueID);
        }
    }
}
}
