using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HomeTests : GameTest
{
    [Fact]
    public void ShopSellsTheLevelsItemsAndPlayLoadsTheGame()
    {
        Load("Home");
        var rows = FindAll<ItemShop>();
        Assert.Equal(new[] { "Weed remover", "Watering can", "Pest spray" }, rows.Select(r => r.captionText.text));
        Assert.Equal(new[] { "3", "3", "5" }, rows.Select(r => r.priceText.text));

        rows[2].OnBuy(); // 10 coins, price 5
        rows[2].OnBuy();
        rows[2].OnBuy(); // 0 coins left: nothing bought
        Engine.Frame();
        Assert.Equal(0, Scenes.State.coins);
        Assert.Equal("0", Find<CoinsUI>().text.text);
        var spray = Assert.Single(Scenes.Inventory.Items);
        Assert.Equal(ItemType.pest_repellent, spray.Type);
        Assert.Equal(2, spray.Count);

        Press("PlayButton");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }
}
