/*
 * Checks the Home shop, the numeric state store and the popup framework. Shop rows come from
 * FindAll in hierarchy order. A purchase spends Scenes.State.coins, adds an entry to
 * Scenes.Inventory, and CoinsUI mirrors the coin count. The popup tests build a BaseScreen and
 * popup prefabs in code, wiring private fields through Scenes.Set. They show that OpenPopup only
 * instantiates and parents a popup, while the screen's OpenedPopup slot is set either by the
 * caller or by SetPupapData.
 */
using System.Linq;
using GameCore;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests : GameTest
{
    [Fact]
    public void ShopSellsTheLevelsItemsAndPlayLoadsTheGame()
    {
        Load("Home");
        // The rows arrive in hierarchy order, so indices match the listed captions.
        var rows = FindAll<ItemShop>();
        Assert.Equal(new[] { "Weed remover", "Watering can", "Pest spray" }, rows.Select(r => r.captionText.text));
        Assert.Equal(new[] { "3", "3", "5" }, rows.Select(r => r.priceText.text));

        // Starting from 10 coins at a price of 5, two buys leave 0. The third is refused and
        // changes neither the coins nor the inventory.
        rows[2].OnBuy(); // 10 coins, price 5
        rows[2].OnBuy();
        rows[2].OnBuy(); // 0 coins left: nothing bought
        Engine.Frame();
        Assert.Equal(0, Scenes.State.coins);
        Assert.Equal("0", Find<CoinsUI>().text.text);
        // The reusable spray stacks into a single entry with a count of 2.
        var spray = Assert.Single(Scenes.Inventory.Items);
        Assert.Equal(ItemType.pest_repellent, spray.Type);
        Assert.Equal(2, spray.Count);

        Press("PlayButton");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OneUseItemsBoughtTwiceAreNotStacked()
    {
        Load("Home");
        // Press hits the first active BuyButton, which is the weed remover row, so two buys take
        // 10 down to 4.
        Press("BuyButton"); // weed remover, price 3
        Press("BuyButton");
        Assert.Equal(4, Scenes.State.coins);
        // One-use items get a separate entry per purchase instead of a larger count.
        Assert.Equal(new[] { ("ClearTheWeeds", 1), ("ClearTheWeeds", 1) }, Scenes.Inventory.Items.Select(i => (i.Name, i.Count)));
        Scenes.Inventory.Items[0].ChangeCount(-1); // one used up, the other still there
        // Even with the first entry used up at count 0, a new buy appends another entry rather
        // than refilling the empty one.
        Press("BuyButton");
        Assert.Equal(new[] { 0, 1, 1 }, Scenes.Inventory.Items.Select(i => i.Count));
    }

    [Fact]
    public void StateAddsNumbersIgnoresUnknownNamesResetsAndCoinsUIFollows()
    {
        Load("Home");
        var state = Scenes.State;
        var coins = Find<CoinsUI>().text;
        Assert.Equal("10", coins.text);
        // Numeric fields parse the string and add it, so "-3" takes 10 to 7. CoinsUI updates
        // without waiting for a frame.
        state.SetState("coins", "-3");
        Assert.Equal("7", coins.text);
        state.SetState("curLevel", "2");
        // Unknown field names are ignored, and GetState returns an empty string for them.
        state.SetState("gold", "5");
        Assert.Equal(2, state.curLevel);
        Assert.Equal(7, state.coins);
        Assert.Equal("", state.GetState("gold"));
        Assert.Equal("2", state.GetState("curLevel"));

        state.SoilTypeAridIsOpen = state.GeneAridIsOpen = state.TutorialShow = true;
        // ResetStats sets 30 coins and level 0, closes both arid unlocks and turns the tutorial
        // back on.
        state.ResetStats();
        Assert.Equal((30, 0, false, false, true), (state.coins, state.curLevel, state.SoilTypeAridIsOpen, state.GeneAridIsOpen, state.TutorialShow));
        state.SetState("TutorialShow", "false");
        Assert.False(state.TutorialShow);
    }

    /// <summary>
    /// Builds a prefab object through the host and attaches the popup component under test.
    /// </summary>
    static T PopupPrefab<T>(string name) where T : Popup => GameObject.Prefab(name).AddComponent<T>();

    [Fact]
    public void ScreenPopupsShowTheirDataAndCloseOnlyClearsTheirOwnPlace()
    {
        var screen = new GameObject("Screen").AddComponent<BaseScreen>();
        var alertPrefab = PopupPrefab<AlertPopup>("Alert");
        Scenes.Set(alertPrefab, "textLabel", Scenes.Child(alertPrefab.gameObject, "Message").AddComponent<TextMeshProUGUI>());
        var picture = Scenes.Child(alertPrefab.gameObject, "Picture");
        picture.AddComponent<Image>();
        picture.SetActive(false);
        // The image field holds the Picture child, which starts out inactive.
        Scenes.Set(alertPrefab, "image", picture);
        var askPrefab = PopupPrefab<ConfirmationPopup>("Ask");
        Scenes.Set(askPrefab, "primaryText", Scenes.Child(askPrefab.gameObject, "Primary").AddComponent<TextMeshProUGUI>());
        Scenes.Set(askPrefab, "secondaryText", Scenes.Child(askPrefab.gameObject, "Secondary").AddComponent<TextMeshProUGUI>());

        var alert = screen.OpenPopup<AlertPopup>(alertPrefab.gameObject);
        alert.SetText("Hi");
        var sprite = new Sprite { name = "gene" };
        alert.SetImage(sprite);
        Engine.Frame();
        Assert.Same(screen.transform, alert.transform.parent);
        Assert.Equal("Hi", GameObject.Find("Message").GetComponent<TMP_Text>().text);
        Assert.Same(sprite, GameObject.Find("Picture").GetComponent<Image>().sprite);

        // Opening a popup leaves OpenedPopup alone, so the test assigns the slot by hand.
        var loading = screen.OpenPopup<LoadingPopup>(PopupPrefab<LoadingPopup>("Loading").gameObject);
        Assert.Null(screen.OpenedPopup); // the place is SetPupapData's to take
        screen.OpenedPopup = loading.gameObject;
        // Closing a popup that does not hold the slot destroys it but leaves the slot's holder in
        // place; only closing the holder clears the slot.
        alert.OnButtonPressed();
        Engine.Frame();
        Assert.False(alert);
        Assert.Same(loading.gameObject, screen.OpenedPopup);
        loading.Close();
        Engine.Frame();
        Assert.False(loading);
        Assert.Null(screen.OpenedPopup);

        alert = screen.OpenPopup<AlertPopup>(alertPrefab.gameObject);
        alert.OnCloseButtonPressed();
        Engine.Frame();
        Assert.False(alert);

        int accepted = 0;
        var ask = screen.OpenPopup<ConfirmationPopup>(askPrefab.gameObject);
        ask.SetInfo("Sell?", "For 3 coins", () => accepted++);
        // Accept calls the callback exactly once and leaves the confirmation popup open with its
        // texts intact.
        ask.OnAcceptButtonPressed();
        Engine.Frame();
        Assert.Equal(1, accepted);
        Assert.True(ask);
        Assert.Equal("For 3 coins", GameObject.Find("Secondary").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void LeftMenuWithSettingsHidesThePanelAndTakesTheOpenPlace()
    {
        var screen = new GameObject("Screen").AddComponent<BaseScreen>();
        var panel = new GameObject("Panel");
        var prefab = PopupPrefab<LeftMenuPopup>("LeftMenu").gameObject;

        var menu = screen.OpenPopup<LeftMenuPopup>(prefab);
        // Mode 0 leaves the object named Panel active and does not take the slot.
        menu.SetPupapData(0, 0);
        Engine.Frame();
        Assert.True(panel.activeSelf);
        Assert.True(menu);
        Assert.Null(screen.OpenedPopup);

        screen.OpenedPopup = menu.gameObject; // the popup open before the settings
        var settings = screen.OpenPopup<LeftMenuPopup>(prefab);
        // Mode 1 hides Panel, destroys the popup previously in the slot and takes the slot itself.
        settings.SetPupapData(1, 0);
        Engine.Frame();
        Assert.False(panel.activeSelf);
        Assert.False(menu);
        Assert.True(settings);
        Assert.Same(settings.gameObject, screen.OpenedPopup);
    }
}
