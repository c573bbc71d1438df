/*
 * Builds the shop for the current level and handles purchases from it. At Start it reads
 * "curLevel" from the shared State, loads each item's ItemSO from Resources/ShopItems and spawns
 * an ItemShop prefab under the grid with a fixed price and a count of 1. Purchases arrive through
 * the static ItemShop.Buyed event. OnBuyed checks State.coins, passes the negated price to
 * SetState("coins"), and then either raises the count of a matching inventory entry or appends a
 * new one.
 */
using System;
using GameCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    public GameCurrentState State;
    /// <summary>
    /// Set by the first Shop to wake; any later Shop destroys its own GameObject in Awake.
    /// </summary>
    public static Shop Instance { get; private set; }
    
    [SerializeField] private GameObject ItemShopPrefab;
    [SerializeField] private RectTransform grid;
    [SerializeField] private InventaryData inventaryData;
    public Canvas canvas;
    
    private void Awake()
    {
        if (Instance != null && Instance != this) 
        { 
            Destroy(gameObject); 
        } 
        else 
        { 
            Instance = this; 
        } 
    }

    private void OnDestroy()
    {
        // Buyed is static, so it keeps a reference to this instance. Without this removal, a
        // destroyed shop would still receive purchases after a scene reload. Removing a handler
        // that was never added does nothing.
        ItemShop.Buyed -= OnBuyed;
    }

    private void Start()
    {
        ItemShop.Buyed += OnBuyed;
        // int.Parse throws if the stored value is not an integer. Values 0 to 5 select levels 1 to
        // 6, and any other number reaches default, which leaves the shop empty.
        int curLevel = int.Parse(State.GetState("curLevel"));

        ItemSO resource;

        switch (curLevel)
        {
            case 0: //Уровень 1
                // Resources.Load returns null when no ItemSO exists at the path, and the next line
                // would then throw on resource.ItemData.
                resource = Resources.Load<ItemSO>("ShopItems/ClearTheWeeds");
                // Arguments are price then count, so this entry sells one unit of ClearTheWeeds
                // for 3 coins.
                CreateItemShop(resource.ItemData, 3, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Waterer");
                CreateItemShop(resource.ItemData, 3, 1);

                resource = Resources.Load<ItemSO>("ShopItems/RepellentSpray");
                CreateItemShop(resource.ItemData, 5, 1);
                break;

            case 1: //Уровень 2
                resource = Resources.Load<ItemSO>("ShopItems/ClearTheWeeds");
                CreateItemShop(resource.ItemData, 3, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Fertilizer");
                CreateItemShop(resource.ItemData, 4, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Dehumidifier");
                CreateItemShop(resource.ItemData, 2, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Waterer");
                CreateItemShop(resource.ItemData, 3, 1);
                
                resource = Resources.Load<ItemSO>("ShopItems/RepellentSpray");
                CreateItemShop(resource.ItemData, 5, 1);
                break;

            case 2: //Уровень 3
                resource = Resources.Load<ItemSO>("ShopItems/ClearTheWeeds");
                CreateItemShop(resource.ItemData, 3, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Fertilizer");
                CreateItemShop(resource.ItemData, 4, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Dehumidifier");
                CreateItemShop(resource.ItemData, 2, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Waterer");
                // Waterer costs 2 here, the only level where it is not 3.
                CreateItemShop(resource.ItemData, 2, 1);
                
                resource = Resources.Load<ItemSO>("ShopItems/RepellentSpray");
                CreateItemShop(resource.ItemData, 5, 1);
                break;

            case 3: //Уровень 4
                resource = Resources.Load<ItemSO>("ShopItems/ClearTheWeeds");
                CreateItemShop(resource.ItemData, 3, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Fertilizer");
                CreateItemShop(resource.ItemData, 4, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Dehumidifier");
                CreateItemShop(resource.ItemData, 2, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Waterer");
                CreateItemShop(resource.ItemData, 3, 1);

                resource = Resources.Load<ItemSO>("ShopItems/RepellentSpray");
                CreateItemShop(resource.ItemData, 5, 1);

                // ClearStones is on sale from level 4 onward.
                resource = Resources.Load<ItemSO>("ShopItems/ClearStones");
                CreateItemShop(resource.ItemData, 3, 1);
                break;

            case 4: //Уровень 5
                resource = Resources.Load<ItemSO>("ShopItems/ClearTheWeeds");
                CreateItemShop(resource.ItemData, 3, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Fertilizer");
                CreateItemShop(resource.ItemData, 4, 1);

                // At levels 5 and 6, CleanUpRadiation takes the place that Dehumidifier held at
                // levels 2 to 4.
                resource = Resources.Load<ItemSO>("ShopItems/CleanUpRadiation");
                CreateItemShop(resource.ItemData, 4, 1);
                
                resource = Resources.Load<ItemSO>("ShopItems/Waterer");
                CreateItemShop(resource.ItemData, 3, 1);
                
                resource = Resources.Load<ItemSO>("ShopItems/RepellentSpray");
                CreateItemShop(resource.ItemData, 5, 1);

                resource = Resources.Load<ItemSO>("ShopItems/ClearStones");
                CreateItemShop(resource.ItemData, 3, 1);
                break;

            case 5: //Уровень 6
                resource = Resources.Load<ItemSO>("ShopItems/ClearTheWeeds");
                CreateItemShop(resource.ItemData, 3, 1);

                resource = Resources.Load<ItemSO>("ShopItems/Fertilizer");
                CreateItemShop(resource.ItemData, 4, 1);

                resource = Resources.Load<ItemSO>("ShopItems/CleanUpRadiation");
                CreateItemShop(resource.ItemData, 4, 1);
                
                resource = Resources.Load<ItemSO>("ShopItems/Waterer");
                CreateItemShop(resource.ItemData, 3, 1);
                
                resource = Resources.Load<ItemSO>("ShopItems/RepellentSpray");
                CreateItemShop(resource.ItemData, 5, 1);

                resource = Resources.Load<ItemSO>("ShopItems/ClearStones");
                CreateItemShop(resource.ItemData, 3, 1);
                break;

            default: //нет уровня
                break;
        }
    }

    /// <summary>
    /// A count of 0 keeps the template's own Count, and any other value overrides it. For example,
    /// count 1 with a template Count of 5 gives 1. The plant field is set to null, so shop entries
    /// never carry a plant.
    /// </summary>
    private void CreateItemShop(ItemData itemData_, int price, int count = 0) {
        ItemData itemData = new ItemData(itemData_.Name, count != 0 ? count : itemData_.Count,
                                                        itemData_.sprite, null, itemData_.Type, itemData_.SoilTreatmentType,
                                                        itemData_.RepellentType);
        GameObject obj = Instantiate(ItemShopPrefab, grid);
        ItemShop itemShop = obj.GetComponent<ItemShop>();

        itemShop.Initialize(price, itemData);
    }

    private void OnBuyed(ItemData itemData, int price) {
        // With too few coins the purchase is dropped without any message, and neither coins nor
        // inventory change.
        if(State.coins < price) {
            return;
        }
        // For a price of 4, SetState receives "-4".
        price = -price;
        State.SetState("coins", price.ToString());

        bool flag = false;

        // Entries match by Name only, and only the first match is looked at.
        foreach (ItemData data in inventaryData.Items) {
            if(itemData.Name == data.Name) {
                // A OneUse item leaves the loop with flag still false, so every purchase of it
                // adds its own inventory entry instead of stacking.
                if(itemData.Type == ItemType.OneUse) {
                    break;
                }
                // Adds exactly 1 whatever the bought itemData.Count is. Shop entries are created
                // with a count of 1, so the two agree.
                data.ChangeCount(1);
                flag = true;
                break;
            }
        }

        // This runs when no entry matched or the item is OneUse. A copy of the bought ItemData goes
        // into the list, so each entry keeps its own count.
        if(!flag) {
            inventaryData.Items.Add(new ItemData(itemData.Name, itemData.Count, itemData.sprite, itemData.plant, itemData.Type,
                                                 itemData.SoilTreatmentType, itemData.RepellentType));
        }
        
        return;
    }
}
