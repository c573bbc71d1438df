// The start (Unity's part): builds the game's scenes in code, as the editor's scene files would,
// setting the serialized fields that the scripts read. No game logic lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameCore;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The run's assets: one state and one inventory for the whole game.</summary>
    public static GameCurrentState State = ScriptableObject.CreateInstance<GameCurrentState>();
    /// <summary>
    /// Both are static, so the same state and inventory outlive scene loads: the items bought in
    /// Home's Shop are the ones Game's PlayerInventory shows.
    /// </summary>
    public static InventaryData Inventory = ScriptableObject.CreateInstance<InventaryData>();

    public static void Register()
    {
        // Layers 8 and 9 are named here so that NameToLayer and GetMask in PlantPrefab and
        // EnemyPrefab can find them.
        LayerMask.Define(8, "Plants");
        LayerMask.Define(9, "Enemy");
        // These are the names that LoadScene gets from Program's argument and from
        // ScreenTransition.sceneName.
        SceneManager.Register("Home", BuildHome);
        SceneManager.Register("Game", BuildGame);
    }

    static void BuildHome()
    {
        Camera();
        var screen = Obj("HomeScreen").AddComponent<BaseScreen>();
        // This Canvas is the one handed to Shop below.
        screen.gameObject.AddComponent<Canvas>();

        // The row is a template for Shop's items, and its fields point at its own children, as a
        // prefab's would.
        var row = GameObject.Prefab("ItemShop");
        var itemShop = row.AddComponent<ItemShop>();
        itemShop.captionText = Text(row, "Caption");
        itemShop.priceText = Text(row, "Price");
        itemShop.image = Child(row, "Icon").AddComponent<Image>();
        // Private serialized fields go through Set by name; public ones such as captionText are
        // assigned directly.
        Set(itemShop, "buyButton", Button(row, "BuyButton", itemShop, "OnBuy").gameObject);
        Set(itemShop, "priceImage", Child(row, "PriceIcon").gameObject);
        var shop = Child(screen, "Shop").AddComponent<Shop>();
        shop.State = State;
        shop.canvas = screen.GetComponent<Canvas>();
        Set(shop, "ItemShopPrefab", row);
        // Grid is built with a RectTransform, as a UI layout object, and parented with
        // worldPositionStays false so its local values are kept.
        var grid = new GameObject("Grid", typeof(RectTransform));
        grid.transform.SetParent(shop.transform, false);
        Set(shop, "grid", grid.transform);
        Set(shop, "inventaryData", Inventory);

        var coins = Child(screen, "CoinsUI").AddComponent<CoinsUI>();
        coins.State = State;
        coins.text = Text(coins, "Coins");

        var start = GameObject.Prefab("StartGamePopup");
        var startPopup = start.AddComponent<StartGamePopup>();
        Set(startPopup, "levelText", Text(start, "LevelName"));
        Set(startPopup, "LocationImage", Child(start, "Location").AddComponent<Image>());
        Set(startPopup, "playButton", Button(start, "PlayButton", startPopup, "OnPlayButtonPressed").gameObject);
        // This popup's transition leads to Game, and EndGamePopup's transition below leads back to
        // Home.
        Set(start.AddComponent<ScreenTransition>(), "sceneName", "Game");
        // curLevel counts from 0, so curLevel 0 loads Levels/Level1; GameScreen names its dialogue
        // the same way.
        LevelInfo level = FileUtils.LoadLevel("Level" + (State.curLevel + 1));
        // When no asset exists for that level, Home opens without a start popup.
        if (level != null) screen.OpenPopup<StartGamePopup>(start).LoadLevelData(level.LocationName, level.BackgroundSprite);
    }

    static void BuildGame()
    {
        Camera();
        var sound = Obj("SoundPlayer");
        Set(sound.AddComponent<SoundPlayer>(), "audioSource", sound.AddComponent<AudioSource>());
        // SoundPlayer finds clips by these names, so a sound asked for under any other name stays
        // silent.
        Set(sound.GetComponent<SoundPlayer>(), "clips", new List<AudioClip> { Clip("Hit"), Clip("monster_dying"), Clip("zvuk-monety_"), Clip("money_pickup") });

        var screen = Obj("GameScreen").AddComponent<GameScreen>();
        screen.State = State;
        var coinsText = Text(screen, "BattleCoins");

        var grid = Obj("GridSystem").AddComponent<GridSystem>();
        // This is the same 0.9 as the tile collider's size set below.
        grid.cellSize = 0.9f; grid.shiftX = 0; grid.shiftY = 0;
        var tile = GameObject.Prefab("SoilTile");
        tile.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
        grid.tilePrefab = tile.AddComponent<SoilTile>();
        Set(grid.tilePrefab, "spriteRenderer", tile.AddComponent<SpriteRenderer>());
        // One named blank sprite is made per SoilType, in enum order: index 0 is Normal and index
        // 6 is Corrupted.
        Set(grid.tilePrefab, "sprites", Enum.GetNames(typeof(SoilType)).Select(Blank).ToList());

        var inventory = Obj("Inventory").AddComponent<PlayerInventory>();
        inventory.InventaryData = Inventory;
        Set(inventory, "content", Child(inventory, "Items").transform);
        var view = GameObject.Prefab("ItemView");
        var itemView = view.AddComponent<ItemView>();
        Set(itemView, "nameText", Text(view, "Name"));
        Set(itemView, "countText", Text(view, "Count"));
        Set(itemView, "image", Child(view, "Icon").AddComponent<Image>());
        var selected = Child(view, "Selected");
        // The selection mark starts hidden.
        selected.SetActive(false);
        Set(itemView, "selectedCanv", selected);
        // Clicking a view calls ItemView.OnClick, which is registered as a persistent listener by
        // method name.
        view.AddComponent<Button>().onClick.AddPersistentListener(itemView, "OnClick");
        Set(inventory, "itemViewPrefab", itemView);

        var countdown = Obj("Countdown").AddComponent<CartoonDOTweenCountdown>();
        var panel = Child(countdown, "CountdownPanel");
        // The countdown panel starts inactive, so Show lists neither it nor its Number text until
        // it is activated.
        panel.SetActive(false);
        Set(countdown, "blockingPanel", panel);
        Set(countdown, "countdownText", Text(panel, "Number"));
        Set(countdown, "panelCanvasGroup", panel.AddComponent<CanvasGroup>());
        var beep = countdown.gameObject.AddComponent<AudioSource>();
        beep.clip = Clip("countdown_beep");
        Set(countdown, "audioSource", beep);

        var dialogue = Obj("Dialogue").AddComponent<DialogueController>();
        // The tutorial popup shares the dialogue's object and holds the countdown, which its play
        // button starts after closing the popup.
        var tutorial = dialogue.gameObject.AddComponent<TutorialPopup>();
        Set(tutorial, "countdown", countdown);
        dialogue.bg = Child(dialogue, "Background").AddComponent<Image>();
        var dialoguePanel = Child(dialogue, "DialoguePanel");
        Set(dialogue, "dialoguePanel", dialoguePanel);
        Set(dialogue, "avatarImage", Child(dialoguePanel, "Avatar").AddComponent<Image>());
        Set(dialogue, "characterNameText", Text(dialoguePanel, "CharacterName"));
        Set(dialogue, "dialogueText", Text(dialoguePanel, "Line"));
        Set(dialogue, "continueButton", Button(dialoguePanel, "ContinueButton", dialogue, "ContinueDialogue").gameObject);
        Button(dialoguePanel, "SkipButton", dialogue, "SkipDialogue");
        Set(dialogue, "choicesContainer", Child(dialoguePanel, "Choices").transform);
        var choice = GameObject.Prefab("Choice");
        choice.AddComponent<AnimatedButton>();
        Text(choice, "Label");
        Set(dialogue, "choiceButtonPrefab", choice);
        Set(dialogue, "popup", tutorial);
        Set(dialogue, "gameScreen", screen);
        // GameScreen and DialogueController hold references to each other.
        Set(screen, "dialogueController", dialogue);

        var battle = Obj("BattleManager").AddComponent<BattleManager>();
        battle.gameObject.AddComponent<PlaySound>();
        battle.State = State;
        battle.gridSystem = grid;
        battle.geneCombiner = Obj("GeneCombiner").AddComponent<GeneCombiner>();
        battle.playerInventory = inventory;
        battle.repelentRadius = 1f;
        Set(battle, "coinsText", coinsText);
        Set(battle, "gameScene", screen);
        Set(battle, "PlantPrefab", PlantPrefab());
        Set(battle, "EnemyPrefab", EnemyPrefab());
        // The seed, coin, cloud and repellent templates get a SpriteRenderer with a named blank
        // sprite through Sprite.
        var seed = Sprite(GameObject.Prefab("Seed"), "seed");
        seed.AddComponent<Seed>();
        Set(battle, "SeedPrefab", seed);
        var coin = Sprite(GameObject.Prefab("Coin"), "coin");
        coin.AddComponent<CircleCollider2D>().radius = 0.3f;
        // The coin's PlaySound sits on the coin itself and forwards to the scene's SoundPlayer.
        coin.AddComponent<Coin>().sound = coin.AddComponent<PlaySound>();
        Set(battle, "CoinPrefab", coin);
        var cloud = Sprite(GameObject.Prefab("Cloud"), "cloud");
        cloud.AddComponent<CloudMovement>();
        var spawner = GameObject.Prefab("CloudSpawner").AddComponent<CloudSpawner>();
        Set(spawner, "cloudPrefab", cloud);
        // The cloud template goes to the spawner template, and the spawner goes to BattleManager.
        Set(battle, "cloudSpawner", spawner);
        var repellent = Sprite(GameObject.Prefab("RepellentEffect"), "repellent_cloud");
        var effect = repellent.AddComponent<VisualEffect>();
        effect.spriteRenderer = repellent.GetComponent<SpriteRenderer>();
        effect.duration = 1.7f; // with its 0.3 s fade it ends as BattleManager destroys it, at 2 s
        Set(battle, "repelentEffectPrefab", repellent);

        var end = GameObject.Prefab("EndGamePopup");
        var endPopup = end.AddComponent<EndGamePopup>();
        end.AddComponent<AudioSource>().clip = Clip("end_jingle");
        Set(end.AddComponent<ScreenTransition>(), "sceneName", "Home");
        Set(endPopup, "HeaderText", Text(end, "Header"));
        Set(endPopup, "fermer", Sprite(Child(end, "Farmer"), "farmer_happy"));
        Set(endPopup, "radial", Sprite(Child(end, "Radial"), "radial_shine"));
        Set(endPopup, "loseImage", Sprite(Child(end, "LoseImage"), "farmer_sad"));
        Button(end, "CloseButton", endPopup, "OnCloseButtonPressed");
        Button(end, "ReplayButton", endPopup, "OnReplayButtonPressed");
        Set(screen, "endGamePopupPrefab", end);

        var alert = GameObject.Prefab("AlertPopup");
        var alertPopup = alert.AddComponent<AlertPopup>();
        Set(alertPopup, "textLabel", Text(alert, "Message"));
        var picture = Child(alert, "Picture");
        picture.AddComponent<Image>();
        // The alert picture starts hidden.
        picture.SetActive(false);
        Set(alertPopup, "image", picture);
        Button(alert, "OkButton", alertPopup, "OnButtonPressed");
        Set(screen, "alertPopupPrefab", alert);
    }

    static GameObject PlantPrefab()
    {
        // The plant gets no sprite here; Plant.Initialize sets it from the plant data.
        var plant = Sprite(GameObject.Prefab("Plant"), null);
        plant.layer = LayerMask.NameToLayer("Plants");
        plant.AddComponent<CircleCollider2D>().radius = 0.4f;
        plant.AddComponent<Plant>();
        plant.AddComponent<Animator>();
        var tower = plant.AddComponent<Tower>();
        tower.minRange = 0.5f;
        // The tower fires from the plant's own transform and looks only for colliders on the Enemy
        // layer, which is the layer EnemyPrefab puts enemies on.
        tower.firePoint = plant.transform;
        tower.enemyLayer = LayerMask.GetMask("Enemy");
        var bullet = Sprite(GameObject.Prefab("Projectile"), "pea");
        bullet.AddComponent<Projectile>();
        tower.projectilePrefab = bullet;
        Fighter(plant);
        return plant;
    }

    public static GameObject EnemyPrefab()
    {
        var enemy = Sprite(GameObject.Prefab("Enemy"), null);
        enemy.layer = LayerMask.NameToLayer("Enemy");
        enemy.AddComponent<CircleCollider2D>().radius = 0.3f;
        // Zero gravity keeps the body from falling on the 2D plane, so it moves only when its
        // velocity is set, as MeleeTower does for knockback.
        enemy.AddComponent<Rigidbody2D>().gravityScale = 0;
        enemy.AddComponent<EnemyAI>();
        Fighter(enemy);
        return enemy;
    }

    /// <summary>Health with its bar and damage numbers.</summary>
    static void Fighter(GameObject owner)
    {
        var health = owner.AddComponent<Health>();
        var bars = Child(owner, "HealthBar").AddComponent<PlayerBars>();
        // Health and PlayerBars point at each other, and the bar's Fill child is the transform
        // PlayerBars stretches.
        Set(bars, "health", health);
        Set(bars, "bar", Sprite(Child(bars, "Fill"), "bar_fill").transform);
        Set(health, "playerBars", bars);
        var number = GameObject.Prefab("DamageText");
        // The damage number uses a world-space TextMeshPro, not the UI text used elsewhere.
        Set(number.AddComponent<DamageText>(), "text", number.AddComponent<TextMeshPro>());
        Set(health, "textDamage", number);
    }

    static void Camera()
    {
        var camera = Obj("Main Camera");
        // The MainCamera tag lets Camera.main find this camera, which Program's click command
        // needs.
        camera.tag = "MainCamera";
        // At z = -10 the camera sits in front of objects on the z = 0 plane.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
    }

    static GameObject Obj(string name) => new GameObject(name);

    public static GameObject Child(object parent, string name)
    {
        var go = new GameObject(name);
        // A Component parent gives its transform, and anything else is cast to GameObject, so any
        // other type throws InvalidCastException. worldPositionStays false leaves the new child's
        // local position at zero.
        go.transform.SetParent((parent as Component)?.transform ?? ((GameObject)parent).transform, false);
        return go;
    }

    static TextMeshProUGUI Text(object parent, string name) => Child(parent, name).AddComponent<TextMeshProUGUI>();

    static Button Button(object parent, string name, Component target, string method)
    {
        var button = Child(parent, name).AddComponent<Button>();
        button.onClick.AddPersistentListener(target, method);
        return button;
    }

    static GameObject Sprite(GameObject go, string sprite)
    {
        // A null name leaves the renderer without a sprite, and Show then prints no sprite part
        // for it.
        go.AddComponent<SpriteRenderer>().sprite = sprite == null ? null : Blank(sprite);
        return go;
    }

    /// <summary>
    /// Blank sprites and clips carry only a name, which is all that Show and SoundPlayer look at.
    /// </summary>
    static Sprite Blank(string name) => new Sprite { name = name };
    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>Sets a serialized field, as the inspector does, private ones included.</summary>
    public static void Set(object target, string field, object value)
    {
        // The search starts at the runtime type and walks up the base types one level at a time,
        // using DeclaredOnly. A private field in a base class is therefore found, and a field on
        // the derived class wins over one of the same name higher up.
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
            {
                // A value of the wrong type makes SetValue throw ArgumentException.
                f.SetValue(target, value);
                return;
            }
        // A misspelt field name fails here, while the scene is built, rather than later as a null
        // read by a script.
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
