/*
 * Inventory entry for a seed or a tool: a name, type, subtype, count, sprite and optional plant
 * data. Count changes made through ChangeCount are broadcast on a static event that all item views
 * listen to.
 */
using System;
using UnityEngine;


[Serializable]
public class ItemData 
{
    public string Name;
    public ItemType Type;
    public ItemSoilTreatmentType SoilTreatmentType;
    public ItemRepellentType RepellentType;
    public int Count;
    public Sprite sprite;
    public PlantData plant;
    public static event Action<ItemData> ChangedCount;

    public ItemData(string name, int count, Sprite sprite, PlantData plant, ItemType type = ItemType.seed, ItemSoilTreatmentType soilTreatmentType = ItemSoilTreatmentType.None, ItemRepellentType repellentType = ItemRepellentType.None)
    {
        Name = name;
        Type = type;
        SoilTreatmentType = soilTreatmentType;
        RepellentType = repellentType;
        Count = count;
        this.sprite = sprite;
        this.plant = plant;
    }
    /// <summary>
    /// Adds the amount, 1 by default; a negative amount lowers the count. Then it notifies every
    /// listener with this item.
    /// </summary>
    public void ChangeCount(int count = 1)
    {
        Count += count;
        ChangedCount?.Invoke(this);
    }
}
