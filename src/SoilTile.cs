/*
 * Soil cell of the planting grid: Initialize rolls a random soil type, a click either plants the
 * selected seed or applies the selected treatment item, and GetGrowthModifier turns the type into
 * a growth multiplier. Sprites are looked up by the enum's integer value, so the sprites list
 * order must follow SoilType.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoilTile : MonoBehaviour
{
    public SoilType soilType;
    /// <summary>
    /// Set when planting succeeds; IsEmpty compares it with null, which Unity also treats as true
    /// once the plant object is destroyed.
    /// </summary>
    public Plant plantedPlant; // Ссылка на растение
    [SerializeField] private SpriteRenderer spriteRenderer; 
    public int x; // Координата X в сетке
    public int y; // Координата Y в сетке
    [SerializeField] private List<Sprite> sprites = new List<Sprite>();
    
    // Проверяет, свободна ли клетка
    public bool IsEmpty()
    {
        return plantedPlant == null;
    }
    
    public void Initialize()
    {
        // Integer Random.Range excludes the upper bound, so random is 0–98: Normal gets 50 of 99
        // rolls, Fertile, Wet, Rocky and In_the_weeds 10 each, Arid 5 and Corrupted 4.
        int random = Random.Range(0, 99);
        if (random < 50) soilType = SoilType.Normal;
        if (random >= 50 && random < 60) soilType = SoilType.Fertile;
        if (random >= 60 && random < 70) soilType = SoilType.Wet;
        if (random >= 70 && random < 80) soilType = SoilType.Rocky;
        if (random >= 80 && random < 90) soilType = SoilType.In_the_weeds;
        // Locked Arid or Corrupted soil falls back to Normal, e.g. a roll of 92 with Arid closed
        // gives Normal.
        if (random >= 90 && random < 95)
        {
            if (BattleManager.Instance.State.SoilTypeAridIsOpen)
                soilType = SoilType.Arid;
            else
                soilType = SoilType.Normal;
        }
        if (random >= 95 && random < 99)
        {
            if (BattleManager.Instance.State.SoilTypeCorruptedIsOpen)
                soilType = SoilType.Corrupted;
            else
                soilType = SoilType.Normal;
        }
        
        spriteRenderer.sprite = GetSoilSprite(soilType);
    }

    /// <summary>
    /// Скорость роста для растений на этой почве
    /// </summary>
    public float GetGrowthModifier()
    {
        // Multiplier per soil type, e.g. Fertile grows 1.5 times as fast as Normal's 1, Arid at
        // 0.3.
        switch (soilType)
        {
            case SoilType.Fertile: return 1.5f;
            case SoilType.Wet: return 1.2f;
            case SoilType.Rocky: return 0.6f;
            case SoilType.Arid: return 0.3f;
            case SoilType.In_the_weeds: return 0.7f;
            case SoilType.Corrupted: return 0.5f;
            default: return 1f;
        }
    }
    
    // Обработка клика по плитке для посадки или лечения
    public void OnMouseClick()
    {
        // Возвращаем в инвентарь семена, лежащие на клетке без растения
        foreach (Transform child in transform)
        {
            // Seeds lying on the tile without a Plant are returned to the inventory and removed
            // before any new planting is tried.
            Plant plantComponent = child.GetComponent<Plant>();
            Seed seedComponent = child.GetComponent<Seed>();
            if (plantComponent == null && seedComponent != null)
            {
                BattleManager.Instance.playerInventory.AddInventary(seedComponent.GetItemData());
                Destroy(seedComponent.gameObject);
                BattleManager.Instance.SelectedItem = null;
            }
        }
        
        // A created plant ends the click, so no treatment is applied on that click.
        Plant plant = BattleManager.Instance.CreateSelectedPlant(this);

        if (plant != null) // Если растение создалось, отмечаем первый посев
        {
            BattleManager.Instance.SetfirstSowSeed(true);
            plantedPlant = plant;
            return;
        }
        else if (BattleManager.Instance.SelectedItem != null) // Иначе, если выбран какой-то предмет
        {
            if (BattleManager.Instance.SelectedItem.SoilTreatmentType != ItemSoilTreatmentType.None)
            {
                // One unit is spent before the transition check, so an item that matches no rule
                // still costs a unit, e.g. a Waterer on Rocky soil.
                BattleManager.Instance.SelectedItem.ChangeCount(-1);
                
                // The first matching rule wins: Waterer turns Normal into Wet and Arid into
                // Normal, Dehumidifier dries Normal, Fertile or In_the_weeds to Arid and Wet to
                // Normal, Fertilizer makes Normal or Wet Fertile, and each cleanup item returns
                // its soil to Normal.
                if (soilType == SoilType.Normal && BattleManager.Instance.SelectedItem.SoilTreatmentType == ItemSoilTreatmentType.Waterer)
                    soilType = SoilType.Wet;
                else if ((soilType == SoilType.Normal || soilType == SoilType.Fertile || soilType == SoilType.In_the_weeds)
                         && BattleManager.Instance.SelectedItem.SoilTreatmentType == ItemSoilTreatmentType.Dehumidifier)
                    soilType = SoilType.Arid;
                else if (soilType == SoilType.Wet && BattleManager.Instance.SelectedItem.SoilTreatmentType == ItemSoilTreatmentType.Dehumidifier)
                    soilType = SoilType.Normal;
                else if (soilType == SoilType.Arid && BattleManager.Instance.SelectedItem.SoilTreatmentType == ItemSoilTreatmentType.Waterer)
                    soilType = SoilType.Normal;
                else if ((soilType == SoilType.Normal || soilType == SoilType.Wet)
                         && BattleManager.Instance.SelectedItem.SoilTreatmentType == ItemSoilTreatmentType.Fertilizer)
                    soilType = SoilType.Fertile;
                else if (soilType == SoilType.Rocky && BattleManager.Instance.SelectedItem.SoilTreatmentType == ItemSoilTreatmentType.ClearAwayStones)
                    soilType = SoilType.Normal;
                else if (soilType == SoilType.Corrupted && BattleManager.Instance.SelectedItem.SoilTreatmentType == ItemSoilTreatmentType.CleanUpRadiation)
                    soilType = SoilType.Normal;
                else if (soilType == SoilType.In_the_weeds && BattleManager.Instance.SelectedItem.SoilTreatmentType == ItemSoilTreatmentType.ClearTheWeeds)
                    soilType = SoilType.Normal;
                
                // An exhausted item leaves the inventory and the selection.
                if (BattleManager.Instance.SelectedItem.Count <= 0)
                {
                    BattleManager.Instance.playerInventory.RemoveItem(BattleManager.Instance.SelectedItem);
                    BattleManager.Instance.ClearSelectedItem();
                }
                
                ChangeSoilSprite(soilType);
            }
        }
    }
    
    /// <summary>
    /// Shows the given type's sprite without changing soilType.
    /// </summary>
    public void ChangeSoilSprite(SoilType soilType)
    {
        spriteRenderer.sprite = GetSoilSprite(soilType);
    }

    private Sprite GetSoilSprite(SoilType type)
    {
        return sprites[(int)type];
    }
}
