/*
 * Editor-created asset holding dialogue characters and dialogues, looked up by string ID; each
 * line names its speaker by characterID and can point at the next dialogue by nextDialogueID.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DialogueData", menuName = "Dialogue System/Dialogue Data")]
public class DialogueSystem : ScriptableObject
{
    public List<DialogueCharacter> characters;
    public List<Dialogue> dialogues;

    public DialogueCharacter GetCharacter(string id)
    {
        // List.Find returns the first match, so with duplicate IDs later entries are never found;
        // an unknown ID yields null.
        return characters.Find(c => c.characterID == id);
    }

    public Dialogue GetDialogue(string id)
    {
        // Same lookup rule as GetCharacter.
        return dialogues.Find(d => d.dialogueID == id);
    }
}

[System.Serializable]
public class DialogueLine
{
    public string characterID;
    public string localizationKey;
    public List<string> choices;
    public string nextDialogueID;
}

[System.Serializable]
public class DialogueCharacter
{
    public string characterID; // Уникальный идентификатор
    public string characterName;
    public Sprite avatar;
    public Animator animator;
    public RuntimeAnimatorController animController;
}

[System.Serializable]
public class Dialogue
{
    public string dialogueID;
    public string LocationName;
    public List<Sprite> bgSprites;
    public List<DialogueLine> lines;
}
