using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BattleTests : GameTest
{
    /// <summary>
    /// The singleton set up by the loaded scene; only valid after Load("Game").
    /// </summary>
    static BattleManager Battle => BattleManager.Instance;
    static SoilTile Tile(int x, int y) => Battle.gridSystem.grid[x, y];
    /// <summary>
    /// Reads the TMP_Text of the named direct child; a missing child makes Find return null and the
    /// call throw a NullReferenceException.
    /// </summary>
    static string Label(Component c, string child) => c.transform.Find(child).GetComponent<TMP_Text>().text;
    /// <summary>
    /// Exact match on the Name label, so "Potato" never finds "Potato generation 1"; null when no
    /// row shows the name, which tests use to check that a spent item's row is gone.
    /// </summary>
    static ItemView View(string name) => FindAll<ItemView>().FirstOrDefault(v => Label(v, "Name") == name);
    static List<EnemyData> Queue() => Field<List<EnemyData>>(Battle, "createEnemies");
    static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

    /// <summary>
    /// GetField with only NonPublic and Instance finds private fields declared on the runtime type
    /// itself, not public ones or a base class's private ones; then GetValue on null throws.
    /// </summary>
    internal static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    /// <summary>An item as the shop sells it.</summary>
    internal static ItemData ShopItem(string asset, int count)
    {
        // Resources.Load returns null for a missing asset, so a wrong name fails here with a
        // NullReferenceException.
        var d = Resources.Load<ItemSO>("ShopItems/" + asset).ItemData;
        // A fresh copy with the asset's name, sprite and types, the given count and a null fourth
        // argument.
        return new ItemData(d.Name, count, d.sprite, null, d.Type, d.SoilTreatmentType, d.RepellentType);
    }

    internal static bool RunUntil(Func<bool> done, float seconds)
    {
        // Steps frames of Time.deltaTime (0.02 s in the stub) until done() holds: for 20 seconds
        // that is at most 1000 frames.
        for (int i = 0; i < seconds / Time.deltaTime && !done(); i++) Engine.Frame();
        // Checked again after the loop, so a condition that turns true on the last frame still
        // passes.
        return done();
    }

    static void Select(string name)
    {
        // Invokes the row's click event directly rather than clicking its screen position, then
        // runs one frame.
        View(name).GetComponent<Button>().onClick.Invoke();
        Engine.Frame();
    }

    static Plant Sow(string seed, SoilTile tile)
    {
        Select(seed);
        Click(tile.transform.position);
        // Null when the click planted nothing, for example when the tile was taken.
        return tile.plantedPlant;
    }

    [Fact]
    public void LevelSetsGridSeedsAndEnemyQueue()
    {
        Load("Game");
        Assert.Equal((2, 2), (Battle.gridSystem.grid.GetLength(0), Battle.gridSystem.grid.GetLength(1)));
        Assert.Equal(4, FindAll<SoilTile>().Length);
        var rows = new[] { "Potato 2", "Carrot 2", "Sunflower 2" };
        Assert.Equal(rows, FindAll<ItemView>().Select(v => Label(v, "Name") + " " + Label(v, "Count")));
        Assert.Equal("caterpillar caterpillar caterpillar tly tly tly", string.Join(" ", Queue().Select(e => e.name)));

        // The level is read from Scenes.State at load, so raising it before reloading gives level
        // 2's grid and queue.
        Scenes.State.curLevel = 2;
        Load("Game");
        Assert.Equal((4, 4), (Battle.gridSystem.grid.GetLength(0), Battle.gridSystem.grid.GetLength(1)));
        Assert.Equal(16, FindAll<SoilTile>().Length);
        Assert.Equal(rows, FindAll<ItemView>().Select(v => Label(v, "Name") + " " + Label(v, "Count"))); // seeds left: none added
        Assert.Equal("snail tly worm snail tly worm tly tly tly tly", string.Join(" ", Queue().Select(e => e.name)));
    }

    [Fact]
    public void PlantingSpendsTheSelectedSeed()
    {
        Load("Game");
        // Selecting a second item moves the selection: afterwards only the Potato row shows its
        // Selected child.
        Select("Carrot");
        var plant = Sow("Potato", Tile(0, 0));
        Assert.NotNull(plant);
        Assert.Equal(new[] { "Potato" }, FindAll<ItemView>().Where(v => v.transform.Find("Selected").gameObject.activeSelf).Select(v => Label(v, "Name")));
        Assert.Equal(plant.GetPlantData().spriteBoring.name, plant.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("1", Label(View("Potato"), "Count"));

        Click(Tile(0, 0).transform.position); // taken: nothing spent
        Assert.Equal("1", Label(View("Potato"), "Count"));
        // This spends the last potato: its row, its inventory entry and the selection all go.
        Click(Tile(1, 0).transform.position);
        Assert.NotNull(Tile(1, 0).plantedPlant);
        Assert.Null(View("Potato"));
        Assert.DoesNotContain(Scenes.Inventory.Items, i => i.Name == "Potato");
        Assert.Null(Battle.SelectedItem);

        // With nothing selected, a click on an empty tile plants nothing.
        Click(Tile(0, 1).transform.position);
        Assert.True(Tile(0, 1).IsEmpty());
    }

    [Fact]
    public void WatererWetsNormalSoilAndIsSpent()
    {
        Scenes.Inventory.Items.Add(ShopItem("Waterer", 1));
        Load("Game");
        var tile = Tile(0, 0);
        // Both the soil value and its sprite are set to Normal, so the change to Wet can be
        // checked in both.
        tile.soilType = SoilType.Normal;
        tile.ChangeSoilSprite(SoilType.Normal);
        Select("Watering can");
        Click(tile.transform.position);
        Assert.Equal(SoilType.Wet, tile.soilType);
        Assert.Equal("Wet", tile.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Null(View("Watering can"));
        Assert.DoesNotContain(Scenes.Inventory.Items, i => i.Name == "Waterer");
        Assert.Null(Battle.SelectedItem);
    }

    [Fact]
    public void EnemiesComeAfterTheFirstSowingAndEatTheNearestPlant()
    {
        Load("Game");
        // The skip button is pressed after half a second; the round then starts once the countdown
        // ends, which the CloudSpawner marks.
        Engine.Run(0.5f);
        Press("SkipButton");
        Assert.True(RunUntil(() => Find<CloudSpawner>() != null, 20)); // countdown over: round started
        // createTime is a private field; running one second past it with nothing sown shows that
        // no enemy comes yet.
        float createTime = Field<float>(Battle, "createTime");
        Engine.Run(createTime + 1);
        Assert.Empty(FindAll<EnemyAI>());

        var plants = new[] { Sow("Potato", Tile(0, 0)), Sow("Carrot", Tile(1, 0)), Sow("Sunflower", Tile(1, 1)), Sow("Potato", Tile(0, 1)) };
        foreach (var p in plants) p.GetComponent<Tower>().enabled = false; // unarmed
        // Once plants are sown, the first enemy must appear within one more spawn period.
        Assert.True(RunUntil(() => FindAll<EnemyAI>().Length > 0, createTime + 1));
        var enemy = FindAll<EnemyAI>()[0];
        // Spawns at spawnDistance on either side, so only |x| is compared, to 3 decimal places.
        Assert.Equal(Battle.spawnDistance, Mathf.Abs(enemy.transform.position.x), 3);
        // The plant nearest the enemy at the moment it appears is the one it should head for and
        // bite.
        var near = plants.OrderBy(p => Vector3.Distance(p.transform.position, enemy.transform.position)).First().GetComponent<Health>();
        float distance = Vector3.Distance(enemy.transform.position, near.transform.position);
        Engine.Run(1);
        Assert.True(Vector3.Distance(enemy.transform.position, near.transform.position) < distance);

        Assert.True(RunUntil(() => near.currentHealth < near.maxHealth, 60));
        // The enemy stops moving while it bites, so its rigidbody velocity is exactly zero.
        Assert.Equal(Vector2.zero, enemy.GetComponent<Rigidbody2D>().velocity); // stops to bite
        Assert.All(plants.Select(p => p.GetComponent<Health>()).Where(h => h != near), h => Assert.Equal(h.maxHealth, h.currentHealth));
        Assert.Equal(enemy.GetEnemyData().spriteAtack, enemy.GetComponent<SpriteRenderer>().sprite);
        var tile = near.GetComponentInParent<SoilTile>();
        // Once the bitten plant's health runs out its tile empties and the plant leaves
        // Battle.plants.
        Assert.True(RunUntil(() => tile.IsEmpty(), 60));
        Assert.DoesNotContain(Battle.plants, p => p.GetComponent<Health>() == near);
    }

    [Fact]
    public void TowerKillsAnEnemyWhoseCoinIsCollected()
    {
        Load("Game");
        Sow("Potato", Tile(0, 0));
        // Starts the round directly, skipping the countdown.
        Battle.OnGameStarted();
        Assert.True(RunUntil(() => FindAll<Projectile>().Length > 0, 60));
        var enemy = FindAll<EnemyAI>()[0];
        Assert.True(RunUntil(() => Find<Coin>() != null, 30));
        // Assert.True with == rather than Assert.Null: the Object == operator counts a destroyed
        // object as null, while Assert.Null only checks the reference.
        Assert.True(enemy == null);
        Assert.DoesNotContain(enemy, Battle.enemies);
        var coin = Find<Coin>();
        Click(coin.transform.position);
        Assert.True(coin == null);
        // The shown total is one above the saved Scenes.State.coins, so collecting the coin
        // changes the display without saving it.
        Assert.Equal((Scenes.State.coins + 1).ToString(), Text("BattleCoins"));
    }

    [Fact]
    public void RepellentHurtsTheClickedEnemyAndIsSpentPerClick()
    {
        Scenes.Inventory.Items.Add(ShopItem("RepellentSpray", 2));
        Load("Game");
        Sow("Potato", Tile(0, 0));
        Battle.OnGameStarted();
        Assert.True(RunUntil(() => FindAll<EnemyAI>().Length > 0, 10));
        var health = FindAll<EnemyAI>()[0].GetComponent<Health>();
        Select("Pest spray");
        Click(health.transform.position);
        // One spray click takes 5 health from the enemy under the cursor and leaves one spray.
        Assert.Equal(health.maxHealth - 5, health.currentHealth);
        Assert.Equal("1", Label(View("Pest spray"), "Count"));
        // Instantiate adds "(Clone)" to the effect's name, so this finds the spawned effect.
        Assert.NotNull(GameObject.Find("RepellentEffect(Clone)"));

        Click(new Vector3(0, 4)); // empty ground still costs one
        Assert.Equal(health.maxHealth - 5, health.currentHealth);
        // The second click spent the last spray, so its row and the selection are gone.
        Assert.Null(View("Pest spray"));
        Assert.Null(Battle.SelectedItem);
    }

    [Fact]
    public void GrownPlantDropsBredSeedsIntoTheInventory()
    {
        Load("Game");
        // Fertile soil changes GetGrowthModifier, which the growth-time check below divides by.
        Tile(0, 0).soilType = SoilType.Fertile;
        var potato = Sow("Potato", Tile(0, 0));
        float sown = Time.time;
        Battle.SpawnSeed(Tile(0, 0)); // no planted neighbour: no seed
        Assert.Empty(Tile(0, 0).GetComponentsInChildren<Seed>());
        Sow("Carrot", Tile(1, 0));
        var data = potato.GetPlantData();
        // Growth ends when the plant's sprite becomes its grown sprite.
        Assert.True(RunUntil(() => potato.GetComponent<SpriteRenderer>().sprite == data.sprite, 30));
        // Elapsed time matches growTime divided by the tile's modifier to one decimal place: if
        // growTime were 10 and the modifier 2, about 5 seconds.
        Assert.Equal(Field<float>(potato, "growTime") / Tile(0, 0).GetGrowthModifier(), Time.time - sown, 1);
        var seeds = Tile(0, 0).GetComponentsInChildren<Seed>();
        // One seed drops per whole unit of the SeedFertility gene; the value is truncated to an
        // int.
        Assert.Equal((int)data.GetGeneValue(GeneType.SeedFertility), seeds.Length);
        Assert.All(seeds, s => Assert.Equal(data.spriteSeed, s.GetComponent<SpriteRenderer>().sprite));

        Click(Tile(0, 0).transform.position);
        Assert.Empty(Tile(0, 0).GetComponentsInChildren<Seed>());
        // Clicking the tile collects every dropped seed into a single generation-1 item whose
        // count is the number of seeds.
        var bred = Assert.Single(Scenes.Inventory.Items, i => i.plant?.generation == 1);
        Assert.Equal(seeds.Length, bred.Count);
        Assert.NotNull(View("Potato generation 1"));
        // The original potato row keeps 1: two at the start, minus the one sown.
        Assert.Equal("1", Label(View("Potato"), "Count"));
    }

    [Fact]
    public void CloudRainsOnTheRowItStopsOver()
    {
        Load("Game");
        // Every tile starts as Normal, so any Wet tile afterwards can only come from rain.
        foreach (var t in Battle.gridSystem.grid) { t.soilType = SoilType.Normal; t.ChangeSoilSprite(SoilType.Normal); }
        Battle.OnGameStarted();
        CloudMovement cloud = null;
        // The lambda assigns the first stopped cloud as it searches; isStopped is a private field.
        Assert.True(RunUntil(() => (cloud = FindAll<CloudMovement>().FirstOrDefault(c => Field<bool>(c, "isStopped"))) != null, 60));
        Assert.Equal(0f, cloud.transform.position.x);
        // Until just before stopDuration ends, no tile is wet yet.
        Engine.Run(Field<float>(cloud, "stopDuration") - 0.1f);
        Assert.All(Battle.gridSystem.grid.Cast<SoilTile>(), t => Assert.Equal(SoilType.Normal, t.soilType));

        // Rain falls as the cloud moves on, within one second after its stop ends.
        Assert.True(RunUntil(() => !Field<bool>(cloud, "isStopped"), 1));
        int row = cloud.transform.position.y < 0 ? 0 : 1; // level 0 clouds fly at y -0.2 (row 0) or 0.6 (row 1)
        foreach (SoilTile t in Battle.gridSystem.grid)
        {
            var soil = t.y == row ? SoilType.Wet : SoilType.Normal;
            Assert.Equal(soil, t.soilType);
            Assert.Equal(soil.ToString(), t.GetComponent<SpriteRenderer>().sprite.name);
        }
    }

    [Fact]
    public void WinTurnsPlantsIntoCoinsSavedAfterTheWait()
    {
        Scenes.State.curLevel = 5; // the last level
        Load("Game");
        Queue().Clear(); // no pests left to come
        Sow("Potato", Tile(0, 0));
        Sow("Potato", Tile(1, 0));
        Scenes.State.SetState("coins", "5"); // a dialogue's gift before the round starts
        int coins = Scenes.State.coins;
        Battle.OnGameStarted();
        // With the queue empty the round is won in the next frame: the level advances and each
        // plant becomes one red coin.
        Engine.Frame();
        Assert.Equal(6, Scenes.State.curLevel);
        Assert.Empty(Battle.plants);
        Assert.True(Tile(0, 0).IsEmpty() && Tile(1, 0).IsEmpty());
        var drops = FindAll<Coin>();
        Assert.Equal(2, drops.Length);
        Assert.All(drops, c => Assert.Equal(Color.red, c.GetComponent<SpriteRenderer>().color));

        Click(drops[0].transform.position);
        // One click raises the shown total by 3, while Scenes.State.coins stays as it was until
        // the wait ends.
        Assert.Equal((coins + 3).ToString(), Text("BattleCoins"));
        Assert.Equal(coins, Scenes.State.coins);
        Assert.Null(Find<GameCore.EndGamePopup>());
        // After 4 seconds the total is saved and the end popup shows the Complete header with the
        // farmer.
        Engine.Run(4);
        Assert.Equal(coins + 3, Scenes.State.coins);
        Assert.Equal(LocalizationManager.Instance.GetLocalizedValue("Complete"), Text("Header"));
        Assert.NotNull(GameObject.Find("Farmer"));
        Assert.Null(GameObject.Find("LoseImage"));

        Press("CloseButton");
        // Closing the win popup goes to the Home scene, where the shop is present.
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find<Shop>());
        Assert.Null(Find<GameCore.StartGamePopup>()); // no level after the last
    }

    [Fact]
    public void LossOpensTheLosePopupWhoseReplayGoesHome()
    {
        Load("Game");
        var health = Sow("Potato", Tile(0, 0)).GetComponent<Health>();
        Battle.OnGameStarted();
        Engine.Frame();
        Assert.Null(Find<GameCore.EndGamePopup>());
        // Dealing the plant's whole current health kills the only plant, which loses the round.
        health.TakeDamage(health.currentHealth);
        Engine.Run(0.1f);
        Assert.Equal(LocalizationManager.Instance.GetLocalizedValue("Lose"), Text("Header"));
        Assert.NotNull(GameObject.Find("LoseImage"));
        Assert.Null(GameObject.Find("Farmer"));
        // A loss leaves the level where it was.
        Assert.Equal(0, Scenes.State.curLevel);

        Press("ReplayButton");
        // Replay goes back to Home rather than reloading the battle.
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }
}
