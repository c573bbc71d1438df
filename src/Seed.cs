using UnityEngine;

/// <summary>
/// Семя на клетке; клик по клетке кладёт его в инвентарь.
/// </summary>
public class Seed : MonoBehaviour
{
    private PlantData plantData;

    public void SetItemData(PlantData plantData)
    {
        this.plantData = plantData;
    }

    // Семя без данных ничего не даёт.
    public ItemData GetItemData()
    {
        if (plantData == null) return null;
        return new ItemData(plantData.plantName, 1, plantData.spriteSeed, plantData, ItemType.seed);
    }
}
