using UnityEngine;

/// <summary>
/// Растение на клетке: растёт со скоростью её почвы и, выросши, даёт семена.
/// </summary>
public class Plant : MonoBehaviour
{
    [SerializeField] private float growTime = 15f; // секунд роста на обычной почве
    private PlantData plantData;
    private SoilTile tile;
    private float growth;
    private bool grown;

    public void Initialize(PlantData plantData, SoilTile tile)
    {
        this.plantData = plantData;
        this.tile = tile;
        GetComponent<SpriteRenderer>().sprite = plantData.spriteBoring;
    }

    public PlantData GetPlantData()
    {
        return plantData;
    }

    void Update()
    {
        if (grown) return;
        growth += Time.deltaTime * tile.GetGrowthModifier();
        if (growth >= growTime)
        {
            grown = true;
            GetComponent<SpriteRenderer>().sprite = plantData.sprite;
            BattleManager.Instance.SpawnSeed(tile);
        }
    }
}
