/*
 * Runs one battle scene as a singleton. On Start it loads the inventory and the level, which sets
 * the grid size and fills a queue of enemy data, and it subscribes to static item-click, death and
 * coin events. Once OnGameStarted and SetfirstSowSeed(true) have both opened the gate, each frame
 * handles mouse clicks, spawns the next queued enemy every createTime seconds, and checks for a
 * loss (no tile holds a plant) or a win (no live enemies and an empty queue). Planting goes
 * through CreateSelectedPlant, which spends the selected seed item. A win turns the remaining
 * plants into coins before the coin total is saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Live plants created through CreateSelectedPlant. OnDead removes entries and WinPostProcess
    /// empties the list, but the loss check reads the grid tiles, not this list.
    /// </summary>
    public List<Plant> plants = new List<Plant>();
    /// <summary>
    /// Spawned enemies still alive. OnDead removes them, and an empty list together with an empty
    /// spawn queue counts as a win.
    /// </summary>
    public List<EnemyAI> enemies = new List<EnemyAI>();
    public GameCore.GameCurrentState State;
    public GridSystem gridSystem;
    public GeneCombiner geneCombiner;
    /// <summary>
    /// Set in OnGameStarted. Together with firstSowSeed it gates both end checks and enemy
    /// spawning, and both flags are cleared when the battle ends.
    /// </summary>
    private bool gameStarted = false;
    /// <summary>
    /// Set once the battle is won or lost. Afterwards it blocks soil clicks and planting, while
    /// coin clicks keep working.
    /// </summary>
    private bool gameFinisht = false;
    private bool firstSowSeed = false;
    [SerializeField] private GameObject PlantPrefab;
    /// <summary>
    /// Item picked through ItemView.Ckicked. Planting and repellent use each spend one from its
    /// Count, and the selection is cleared when Count reaches zero.
    /// </summary>
    [NonSerialized] public ItemData SelectedItem;
    [SerializeField] private GameObject SeedPrefab;
    [SerializeField] private GameObject EnemyPrefab;
    [SerializeField] private GameObject CoinPrefab;
    /// <summary>
    /// Spawn queue. Each interval the first entry is spawned and removed, so list order is spawn
    /// order. LoadLevel appends to it.
    /// </summary>
    [SerializeField] private List<EnemyData> createEnemies;
    /// <summary>
    /// Seconds between spawns. LoadLevel lowers it from level 2 upward.
    /// </summary>
    [SerializeField] float createTime = 5f;
    /// <summary>
    /// Horizontal offset from the camera at which enemies appear, on the left or the right.
    /// </summary>
    public float spawnDistance = 11;
    private float createEnemyTimer;
    [SerializeField] private CloudSpawner cloudSpawner;
    public static BattleManager Instance { get; private set; }
    /// <summary>
    /// The first instance becomes Instance, and the GameObject of any later copy is destroyed.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }
    private Camera mainCamera;
    private GameCore.PlaySound playSound;
    /// <summary>
    /// Coin total shown during battle. OnGameStarted seeds it from State.coins, so it is a running
    /// total, and it is written back to State only after a win.
    /// </summary>
    public int batleCoins;
    [SerializeField] private TextMeshProUGUI coinsText;
    [SerializeField] private GameCore.GameScreen gameScene;
    [SerializeField] private GameObject repelentEffectPrefab;
    public float repelentRadius;
    /// <summary>
    /// Instance made from the cloudSpawner prefab. The null check in OnGameStarted means it is
    /// created only once.
    /// </summary>
    CloudSpawner cldSpawner;
    public PlayerInventory playerInventory;
    public static event Action<bool> GameEnded;

    void Start()
    {
        mainCamera = Camera.main;
        // These are static events, so OnDestroy removes the handlers again to stop them from
        // calling a destroyed manager.
        ItemView.Ckicked += OnSelectedItem;
        Health.Dead += OnDead;
        Coin.Collected += OnCollectCoin;
        // LoadLevel needs gridSystem and playerInventory assigned. It fills createEnemies before
        // any spawn can happen.
        LoadLevel();
        playSound = GetComponent<GameCore.PlaySound>();
    }

    void OnDestroy()
    {
        ItemView.Ckicked -= OnSelectedItem;
        Health.Dead -= OnDead;
        Coin.Collected -= OnCollectCoin;
    }

    

    void Update()
    {
        RaycastAllObj();
        // AllPlantsDead runs first and also drives enemy spawning. If it reports a loss,
        // LoseBattle clears the gate flags, so AllEnimiesDead returns false in the same frame and
        // a loss beats a simultaneous win.
        if (AllPlantsDead() == true)
            LoseBattle();
        if (AllEnimiesDead() == true)  
            WinBattle();
    }

    private void RaycastAllObj()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 mousePosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            // A zero-direction RaycastAll returns every collider at the clicked point, so stacked
            // soil, coin and enemy objects all receive the same click.
            RaycastHit2D[] hits = Physics2D.RaycastAll(mousePosition, Vector2.zero);

            foreach (var hit in hits)
            {
                SoilTile soilTile = hit.collider.gameObject.GetComponent<SoilTile>();
                // Soil clicks stop once the battle ends, but coins stay clickable, so dropped
                // coins can still be gathered during WinPostProcess.
                if (soilTile != null && gameFinisht == false) soilTile.OnMouseClick();
                Coin coin = hit.collider.gameObject.GetComponent<Coin>();
                if (coin != null) coin.OnMouseClick();

                
                // With a repellent selected, every Enemy-layer collider under the cursor takes 5
                // damage through the Health component read from the hit object.
                if(SelectedItem !=null && SelectedItem.Type == ItemType.pest_repellent)
                {
                    if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Enemy"))
                        hit.collider.gameObject.GetComponent<Health>().TakeDamage(5f);
                }
            }
            // While a repellent is selected, each click spends one, whether or not anything was
            // hit. At zero the item leaves the inventory and the selection is cleared.
            if (SelectedItem != null && SelectedItem.Type == ItemType.pest_repellent)
            {
                SelectedItem.ChangeCount(-1);
                if (SelectedItem.Count <= 0)
                {
                    playerInventory.RemoveItem(SelectedItem);
                    ClearSelectedItem();
                }
                if (repelentEffectPrefab != null)
                {
                    // The effect is only visual and is destroyed after 2 seconds.
                    GameObject repEfObj = Instantiate(repelentEffectPrefab, mousePosition, Quaternion.identity);
                    Destroy(repEfObj, 2f);
                }
            }
        }
        
    }

    /// <summary>
    /// Returns false until both gate flags are set, so an empty queue before the first sowing does
    /// not count as a win.
    /// </summary>
    private bool AllEnimiesDead()
    {
        if (gameStarted == false || firstSowSeed == false)
            return false;
        if (enemies.Count == 0 && createEnemies.Count == 0)
            return true;
        return false;
    }

    private bool AllPlantsDead()
    {
        if (gameStarted == false || firstSowSeed == false)
            return false;

        // The spawn timer advances only while the gate is open, so no enemy appears before the
        // first seed is sown.
        createEnemyTimer += Time.deltaTime;
        if (createEnemyTimer >= createTime)
        {
            createEnemyTimer = 0;
            // Only the first queued entry is used: it is removed and the loop breaks at once, so
            // the Remove never disturbs the enumeration. Example: level 0 queues six enemies at 5
            // s each, so the last one appears 30 s after the gate opens.
            foreach (EnemyData enemyData in createEnemies)
            {
                float spawnX;
                float directionX;
                // A coin flip picks the side, and the enemy starts spawnDistance from the camera
                // facing the centre. With the camera at x 0 and spawnDistance 11, it starts at x
                // -11 moving +1, or at x 11 moving -1.
                if (UnityEngine.Random.value > 0.5f)
                {
                    spawnX = mainCamera.transform.position.x - spawnDistance;
                    directionX = 1;
                }
                else
                {
                    spawnX = mainCamera.transform.position.x + spawnDistance;
                    directionX = -1;
                }
                float spawnY = UnityEngine.Random.Range(-2f, 2f); 

                // Enemies are parented to the manager's transform and then placed in world space.
                GameObject enemy = Instantiate(EnemyPrefab, transform);
                enemy.transform.position = new Vector3(spawnX, spawnY, 0);
                enemy.GetComponent<EnemyAI>().Initialize(enemyData, directionX);
                enemies.Add(enemy.GetComponent<EnemyAI>());
                createEnemies.Remove(enemyData);
                break;
            }
        }

        // Loss is judged from the grid: the battle is lost only when no tile has plantedPlant set,
        // whatever the plants list holds.
        foreach (SoilTile tile in gridSystem.grid)
        {
            if (tile.plantedPlant != null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns null with no side effects when the battle is over, the tile is occupied, nothing is
    /// selected or the selection is not a seed. Otherwise the plant is parented to the tile and one
    /// seed is spent. With Count 2, the second planting empties the item, removes it from the
    /// inventory and clears the selection.
    /// </summary>
    public Plant CreateSelectedPlant(SoilTile tile)
    {
        if (gameFinisht) return null;
        if (tile.plantedPlant != null || SelectedItem == null) return null;
        if (SelectedItem.Type != ItemType.seed) { return null; }
        GameObject ObjPlant = Instantiate(PlantPrefab, tile.transform);
        Plant plant = ObjPlant.GetComponent<Plant>();
        plant.Initialize(SelectedItem.plant, tile);
        plants.Add(plant);
        SelectedItem.ChangeCount(-1);
        if (SelectedItem.Count <= 0)
        {
            playerInventory.RemoveItem(SelectedItem);
            ClearSelectedItem();
        }

        return plant;
    }

    public void OnCollectCoin(int count)
    {
        // Each collected coin adds to the running total, and the label is refreshed at once.
        batleCoins += count;
        coinsText.text = batleCoins.ToString();
    }

    public void OnGameStarted()
    {
        // Called when the countdown finishes. Together with firstSowSeed it opens the gate for
        // spawning and end checks.
        gameStarted = true;
        batleCoins = State.coins;
        if (cldSpawner == null)
        {
            cldSpawner = Instantiate(cloudSpawner).GetComponent<CloudSpawner>();
            cldSpawner.Initialize(State.curLevel);
        }

    }

    /// <summary>
    /// Receives every Health death. A non-null plant is handled first and returns, so only an enemy
    /// death plays the dying sound and drops a coin at the enemy's position. If both arguments are
    /// null, nothing happens.
    /// </summary>
    public void OnDead(Plant plant, EnemyAI enemy)
    {
        if(plant!=null) {            
            plants.Remove(plant);
            return; 
        }
        if(enemy!=null)
        {
            playSound.Play("monster_dying");

            enemies.Remove(enemy);
            GameObject coin = Instantiate(CoinPrefab, enemy.transform.position, Quaternion.identity);
        }
        
    }

    /// <summary>
    /// This is the second gate flag beside gameStarted. Both end handlers clear it.
    /// </summary>
    public void SetfirstSowSeed(bool flag)
    {
        firstSowSeed = flag;
    }
    /// <summary>
    /// Ends the battle at once and reports a loss to the game screen. batleCoins is not written to
    /// State on this path.
    /// </summary>
    private void LoseBattle()
    {
        gameFinisht = true;
        gameStarted = false;
        SetfirstSowSeed(false);
        Debug.Log("Battle Lost");
        gameScene.OnGameEnded(false);
    }
    private void WinBattle()
    {
        gameFinisht = true;
        gameStarted = false;
        SetfirstSowSeed(false);
        // The state key is stored before the coroutine starts, while the coins are saved only
        // after the delay in WinPostProcess.
        State.SetState("curLevel", "1");
        Debug.Log("Battle Win");
        StartCoroutine(WinPostProcess());
    }
    public bool isGameFinisht()
    {
        return gameFinisht;
    }
    private IEnumerator WinPostProcess()
    {
        // Walks backwards so RemoveAt(i) never shifts an entry not yet visited. Each plant becomes
        // a coin set to 3 and is then destroyed.
        for (int i = plants.Count-1; i>=0;i--)
        {
            Plant plant = plants[i];
            GameObject coinObj = Instantiate(CoinPrefab, plant.transform.position, Quaternion.identity);
            coinObj.GetComponent<Coin>().SetCount(3);
            Destroy(plant.gameObject);
            plants.RemoveAt(i);
        }
        // The 4 second wait lets the player click the new coins, which stay clickable after the
        // battle ends, before the total is saved and the win screen opens.
        yield return new WaitForSeconds(4f);
        State.coins = batleCoins;
        gameScene.OnGameEnded(true);
    }

    private void OnSelectedItem(ItemData item)
    {
        // Only stores the clicked item. Planting and repellent code check its Type when it is
        // used.
        SelectedItem = item;
    }
    public void ClearSelectedItem()
    {
        SelectedItem = null;
        // Clearing also resets the inventory's info display, so the two stay in step.
        playerInventory.ClearInfoItem();
    }
    /// <summary>
    /// Spawns up to SeedFertility seeds (truncated to int), each crossed with the first random
    /// neighbour; a seed is instantiated only after the checks, so a plant with no planted
    /// neighbour drops none.
    /// </summary>
    public void SpawnSeed(SoilTile tile)
    {
        if (tile.plantedPlant == null) return;
        // The gene value is truncated, so 2.7 gives two tries and any value below 1 gives none.
        int seedsCount = (int)(tile.plantedPlant.GetPlantData().GetGeneValue(GeneType.SeedFertility));
        for (int i = 0; i < seedsCount; i++)
        {
            // Each try asks for a fresh random neighbour list and uses only its first tile.
            List<SoilTile> neighbors = gridSystem.GetRandomNeighbors(tile.x, tile.y);
            // A failed check returns from the whole method. Seeds made in earlier tries stay, but
            // no further tries run.
            if(neighbors.Count<1)return;
            if (neighbors[0].plantedPlant == null) return;
            PlantData combinedData = geneCombiner.CombinePlants(tile.plantedPlant.GetPlantData(), neighbors[0].plantedPlant.GetPlantData());
            if (combinedData == null) return;
            GameObject seed = Instantiate(SeedPrefab, tile.transform);

            seed.GetComponent<SpriteRenderer>().sprite = combinedData.spriteSeed;
            seed.GetComponent<Seed>().SetItemData(combinedData);
            
        }
    }
    private void LoadLevel()
    {
        // The inventory must be loaded first because the seed check below reads its items.
        playerInventory.LoadInventary();
        bool haveSeeds = false;
        foreach(var item in playerInventory.InventaryData.Items)
        {
            if(item.Type == ItemType.seed)
            {
                haveSeeds = true;
                break;
            }
        }
        // A start below level 1, or an inventory with no seeds, gets two each of potato, carrot
        // and sunflower seeds with standard genes.
        if(State.curLevel<1 || haveSeeds ==false)
        {
            PlantData pl = Resources.Load<PlantDataSO>("Plants/Potato").plantData;
            pl.GenerateStandardGenes(PlantType.potato);
            ItemData item = new ItemData(pl.plantName, 2, pl.spriteSeed, pl, ItemType.seed, ItemSoilTreatmentType.None, ItemRepellentType.None);
            playerInventory.AddInventary(item);
            pl = Resources.Load<PlantDataSO>("Plants/Carrot").plantData;
            pl.GenerateStandardGenes(PlantType.carrot);
            item = new ItemData(pl.plantName, 2, pl.spriteSeed, pl, ItemType.seed, ItemSoilTreatmentType.None, ItemRepellentType.None);
            playerInventory.AddInventary(item);
            pl = Resources.Load<PlantDataSO>("Plants/Sunflower").plantData;
            pl.GenerateStandardGenes(PlantType.sunflower);
            item = new ItemData(pl.plantName, 2, pl.spriteSeed, pl, ItemType.seed, ItemSoilTreatmentType.None, ItemRepellentType.None);
            playerInventory.AddInventary(item);
        }
        // Each level sets the grid size, builds the grid and appends its enemies in spawn order.
        // Anything already in the serialized createEnemies list spawns before them. Levels 0 and 1
        // keep the serialized createTime. A level with no case adds no enemies and does not build
        // the grid here.
        switch (State.curLevel)
        {
            case 0:
                // Level 0 uses a 2 by 2 grid with three caterpillar entries followed by three tly
                // entries, each reusing one loaded asset.
                gridSystem.width = 2; gridSystem.height = 2; gridSystem.GenerateGrid();
                EnemyData cat = Resources.Load<EnemyData>("Enemies/caterpillar");
                createEnemies.Add(cat);
                createEnemies.Add(cat);
                createEnemies.Add(cat);
                EnemyData tly = Resources.Load<EnemyData>("Enemies/tly");
                createEnemies.Add(tly);
                createEnemies.Add(tly);
                createEnemies.Add(tly);
                break;
            case 1:
                // Level 1 uses a 2 by 4 grid with six enemies.
                gridSystem.width = 2; gridSystem.height = 4; gridSystem.GenerateGrid();
                cat = Resources.Load<EnemyData>("Enemies/caterpillar");
                createEnemies.Add(cat);
                createEnemies.Add(cat);
                tly = Resources.Load<EnemyData>("Enemies/tly");
                createEnemies.Add(tly);
                EnemyData worm = Resources.Load<EnemyData>("Enemies/worm");
                createEnemies.Add(worm);
                createEnemies.Add(worm);
                createEnemies.Add(tly);
                break;
            case 2:
                // Level 2 uses a 4 by 4 grid with ten enemies, one every 4 s.
                gridSystem.width = 4; gridSystem.height = 4; gridSystem.GenerateGrid();
                createTime = 4.0f;
                EnemyData snail = Resources.Load<EnemyData>("Enemies/snail");
                createEnemies.Add(snail);
                tly = Resources.Load<EnemyData>("Enemies/tly");
                createEnemies.Add(tly);
                worm = Resources.Load<EnemyData>("Enemies/worm");
                createEnemies.Add(worm);
                createEnemies.Add(snail);
                createEnemies.Add(tly);
                createEnemies.Add(worm);
                createEnemies.Add(tly);
                createEnemies.Add(tly);
                createEnemies.Add(tly);
                createEnemies.Add(tly);
                break;
            case 3:
                // Level 3 uses a 6 by 4 grid with twelve enemies, one every 3 s.
                gridSystem.width = 6; gridSystem.height = 4; gridSystem.GenerateGrid();
                createTime = 3.0f;
                snail = Resources.Load<EnemyData>("Enemies/snail");
                createEnemies.Add(snail);
                createEnemies.Add(snail);
                createEnemies.Add(snail);
                tly = Resources.Load<EnemyData>("Enemies/tly");
                createEnemies.Add(tly);
                createEnemies.Add(tly);
                createEnemies.Add(tly);
                var worm2 = Resources.Load<EnemyData>("Enemies/worm2");
                createEnemies.Add(worm2);
                createEnemies.Add(snail);
                createEnemies.Add(tly);
                createEnemies.Add(worm2);
                createEnemies.Add(tly);
                createEnemies.Add(tly);
                break;
            case 4:
                // Level 4 uses an 8 by 4 grid with fifteen enemies, one every 2 s.
                gridSystem.width = 8; gridSystem.height = 4; gridSystem.GenerateGrid();
                createTime = 2.0f;
                snail = Resources.Load<EnemyData>("Enemies/snail");
                createEnemies.Add(snail);
                createEnemies.Add(snail);
                createEnemies.Add(snail);
                cat = Resources.Load<EnemyData>("Enemies/caterpillar");
                createEnemies.Add(cat);
                createEnemies.Add(cat);
                createEnemies.Add(cat);
                worm = Resources.Load<EnemyData>("Enemies/worm");
                createEnemies.Add(worm);
                createEnemies.Add(snail);
                createEnemies.Add(cat);
                createEnemies.Add(worm);
                createEnemies.Add(cat);
                createEnemies.Add(cat);
                tly = Resources.Load<EnemyData>("Enemies/tly");
                createEnemies.Add(tly);
                createEnemies.Add(tly);
                createEnemies.Add(tly);
                break;
            case 5:
                // Level 5 uses a 10 by 4 grid with twenty enemies one second apart, so the last
                // spawns 20 s after the gate opens.
                gridSystem.width = 10; gridSystem.height = 4; gridSystem.GenerateGrid();
                createTime = 1.0f;
                snail = Resources.Load<EnemyData>("Enemies/snail");
                createEnemies.Add(snail);
                cat = Resources.Load<EnemyData>("Enemies/caterpillar");
                createEnemies.Add(cat);
                worm = Resources.Load<EnemyData>("Enemies/worm");
                createEnemies.Add(worm);
                createEnemies.Add(worm);
                var tly2 = Resources.Load<EnemyData>("Enemies/tly");
                createEnemies.Add(tly2);
                createEnemies.Add(worm);
                createEnemies.Add(snail);
                createEnemies.Add(cat);
                createEnemies.Add(worm);
                createEnemies.Add(cat);
                createEnemies.Add(cat);
                worm2 = Resources.Load<EnemyData>("Enemies/worm2");
                createEnemies.Add(worm2);
                createEnemies.Add(worm2);
                createEnemies.Add(worm2);
                createEnemies.Add(worm2);
                createEnemies.Add(tly2);
                createEnemies.Add(tly2);
                createEnemies.Add(tly2);
                createEnemies.Add(tly2);
                createEnemies.Add(tly2);
                break;
        }
         
    }

    /// <summary>
    /// Forwards the new-gene popup text to the game screen.
    /// </summary>
    public void PopupNewGen(string text)
    {
        gameScene.OpenPopupNewGen(text);
    }
}
