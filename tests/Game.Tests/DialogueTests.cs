/*
 * Drives the Game scene's dialogue, countdown and gene popup through the shared GameTest helpers,
 * advancing simulated time with Engine.Run and Engine.Frame and reading TMP text from objects
 * found by name. Text, Choices and Choose depend on the scene's object names, so renaming a UI
 * object breaks these tests. Each run starts from a fresh state holding 10 coins, and the coin
 * totals asserted below follow from that. The last test swaps in its own dialogue asset before
 * loading the scene to exercise the choice syntax the controller parses.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore;
using TMPro;
using UnityEngine;
using Xunit;

public class DialogueTests : GameTest
{
    /// <summary>
    /// Dereferences the Find result, so it throws when the object is absent; the tests check for
    /// absence with GameObject.Find directly.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

    /// <summary>
    /// Buttons come back in hierarchy order, so an index passed to Choose matches the order the
    /// labels are asserted in.
    /// </summary>
    static AnimatedButton[] Choices() => GameObject.Find("Choices").GetComponentsInChildren<AnimatedButton>();

    static void Choose(int i)
    {
        Choices()[i].onClick.Invoke();
        // One frame lets the click's handlers run before the caller asserts.
        Engine.Frame();
    }

    [Fact]
    public void LinesTypeOutAndAChoiceGivesCoinsThenTheEndStartsTheCountdown()
    {
        Load("Game");
        // Half a second into typing, only the first word of the line is shown.
        Engine.Run(0.5f);
        Assert.Equal("Grandpa Fyodor", Text("CharacterName"));
        Assert.Equal("Hello,", Text("Line"));
        // A press while a line is still typing completes it instead of advancing.
        Press("ContinueButton");
        Assert.Equal("Hello, grandson! Pests are after my garden and I am too old to fight them alone.", Text("Line"));
        Press("ContinueButton");
        Press("ContinueButton"); // during typing: the whole line, its field filled in
        Assert.Equal("Here is some money for seeds and tools. You have 10 coins.", Text("Line"));

        // After the last plain line, the continue button is removed and the choice buttons appear.
        Press("ContinueButton");
        Engine.Run(2);
        Assert.Null(GameObject.Find("ContinueButton"));
        Assert.Equal(new[] { "How do I play?", "Could you spare a few more coins?", "I'm ready, let's start!" },
            Choices().Select(c => c.GetComponentInChildren<TMP_Text>().text));
        // The second choice adds 5 coins, taking the state from 10 to 15.
        Choose(1);
        Assert.Equal(15, Scenes.State.coins);
        Engine.Run(4);
        Assert.Equal("Ha! Here you go, 5 more coins. Spend them wisely.", Text("Line"));
        Press("ContinueButton");
        Engine.Run(4);
        Assert.Equal("You", Text("CharacterName"));
        Assert.Equal("Thank you, Grandpa! Now I have 15 coins.", Text("Line"));

        // The closing press hides both panels at once, and the countdown only shows after a delay
        // of about a second.
        Press("ContinueButton");
        Assert.Null(GameObject.Find("DialoguePanel"));
        Assert.Null(GameObject.Find("CountdownPanel"));
        Engine.Run(1.1f);
        Assert.Null(GameObject.Find("Dialogue"));
        Assert.Equal("3", Text("Number"));
    }

    [Fact]
    public void CountdownShowsThreeTwoOneThenTheRoundStarts()
    {
        Load("Game");
        // The tutorial's play button skips the dialogue entirely and starts the countdown within
        // one frame.
        Find<TutorialPopup>().OnPlayButtonPressed();
        Engine.Frame();
        Assert.Null(GameObject.Find("Dialogue"));
        Assert.Equal("3", Text("Number"));
        // Cumulative times: "3" still shows at 1.2 s, "2" by 2.0 s and "1" by 3.45 s. The spawner
        // appears only once the countdown ends.
        Engine.Run(1.2f);
        Assert.Equal("3", Text("Number"));
        Engine.Run(0.8f);
        Assert.Equal("2", Text("Number"));
        Engine.Run(1.45f);
        Assert.Equal("1", Text("Number"));
        Assert.Null(GameObject.Find("CloudSpawner(Clone)"));
        Engine.Run(2);
        Assert.Null(GameObject.Find("CountdownPanel"));
        Assert.NotNull(GameObject.Find("CloudSpawner(Clone)"));
        Assert.NotNull(GameObject.Find("Cloud(Clone)"));
    }

    [Fact]
    public void NewGenePopupShowsItsTextAndOkClosesIt()
    {
        Load("Game");
        // The popup is parented under the GameScreen, and OK both destroys it and clears the
        // screen's open slot.
        BattleManager.Instance.PopupNewGen("New gene: Health");
        Engine.Frame();
        var popup = GameObject.Find("AlertPopup(Clone)");
        Assert.Same(Find<GameScreen>().transform, popup.transform.parent);
        Assert.Equal("New gene: Health", Text("Message"));
        Press("OkButton");
        Assert.Null(GameObject.Find("AlertPopup(Clone)"));
        Assert.Null(Find<GameScreen>().OpenedPopup);
    }

    static DialogueLine Line(string key, string next, params string[] choices) =>
        new DialogueLine { characterID = "grandpa", localizationKey = key, nextDialogueID = next, choices = choices.ToList() };

    static Dialogue Talk(string id, params DialogueLine[] lines) =>
        new Dialogue { dialogueID = id, bgSprites = new List<Sprite>(), lines = lines.ToList() };

    /// <summary>
    /// A choice's label is the text before "=&gt;". A bare ID after it jumps to that dialogue. A
    /// "№" target runs a command: a leading ID followed by SetParam jumps to that dialogue and adds
    /// the amount to a state field. SetParam without a leading ID follows the line's
    /// nextDialogueID, or, if that is empty, the dialogue's next line. "№Exit" ends the dialogue.
    /// </summary>
    [Fact]
    public void ChoicesJumpSetParamsKeepTheLinesNextIdOrExit()
    {
        // The controller loads this cached asset by name once the scene starts.
        Resources.Load<DialogueSystem>("Dialogues/Level1").dialogues = new List<Dialogue>
        {
            Talk("0", Line("ask", "", "go=>1", "gift=>№2SetParam:coins=5", "bye=>№Exit")),
            Talk("1", Line("one", "")),
            Talk("2", Line("two", "")),
            Talk("3", Line("pay", "1", "pay=>№SetParam:coins=-3")),
            Talk("4", Line("pay", "", "pay=>№SetParam:coins=-3"), Line("next", "")),
        };
        // The scene loads only after the asset is replaced, so the controller picks up these
        // dialogues when it starts.
        Load("Game");
        var dialogue = Find<DialogueController>();
        void Pick(string start, int choice, string shown)
        {
            dialogue.StartDialogue(start);
            Engine.Run(0.5f);
            Choose(choice);
            Engine.Run(0.5f);
            Assert.Equal(shown, Text("Line"));
        }

        // The scene opens on dialogue "0", so its three labels show without any call to
        // StartDialogue.
        Engine.Run(0.5f);
        Assert.Equal(new[] { "go", "gift", "bye" }, Choices().Select(c => c.GetComponentInChildren<TMP_Text>().text));
        // Coin trace: a plain jump leaves 10; gift adds 5 for 15; the pay choices subtract 3 each,
        // giving 12 and then 9.
        Pick("0", 0, "one");
        Assert.Equal(10, Scenes.State.coins);
        Pick("0", 1, "two");
        Assert.Equal(15, Scenes.State.coins);
        Pick("3", 0, "one");
        Assert.Equal(12, Scenes.State.coins);
        Pick("4", 0, "next");
        Assert.Equal(9, Scenes.State.coins);

        dialogue.StartDialogue("0");
        Engine.Run(0.5f);
        // Unlike the closing press on a last line, Exit reaches the countdown within a single
        // frame.
        Choose(2);
        Assert.Null(GameObject.Find("Dialogue"));
        Assert.Equal("3", Text("Number"));
    }
}
