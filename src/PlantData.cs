/*
 * A serializable plant description whose stats live in its gene list. GetGeneValue reads a stat,
 * and GenerateStandardGenes replaces the list with a species' five genes; PlantDataSO wraps one as
 * an asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlantData
{
    public string plantName;
    public Color plantColor = Color.white;
    public float plantSize = 1f;
    public PlantType plantType;
    public Sprite sprite;
    public Sprite spriteSeed;
    public Sprite spriteBoring;
    public int generation;
    /// <summary>
    /// The list starts empty, so every GetGeneValue gives 0 until genes are added.
    /// </summary>
    public List<Gene> genes = new List<Gene>();

    /// <summary>
    /// Значение первого гена этого типа; без такого гена 0.
    /// </summary>
    public float GetGeneValue(GeneType type)
    {
        // Find takes the first match, so a later gene of the same type is never read.
        Gene gene = genes.Find(g => g.type == type);
        return gene != null ? gene.value : 0f;
    }

    /// <summary>
    /// Стандартные гены вида: заменяют прежние.
    /// </summary>
    public void GenerateStandardGenes(PlantType type)
    {
        // All three PlantType values have a case; any other value leaves the old genes in place.
        switch (type)
        {
            case PlantType.potato: // крепкая
                // For example, after this, GetGeneValue(attackRange) gives 3.5 and
                // GetGeneValue(attackCooldown) gives 1.
                genes = new List<Gene> {
                    new Gene(GeneType.Health, 12f, true), new Gene(GeneType.SeedFertility, 1f, false),
                    new Gene(GeneType.attackRange, 3.5f, false), new Gene(GeneType.attackDamage, 2f, true),
                    new Gene(GeneType.attackCooldown, 1f, false) };
                break;
            case PlantType.carrot: // дальнобойная
                genes = new List<Gene> {
                    new Gene(GeneType.Health, 8f, false), new Gene(GeneType.SeedFertility, 1f, true),
                    new Gene(GeneType.attackRange, 5f, true), new Gene(GeneType.attackDamage, 3f, false),
                    new Gene(GeneType.attackCooldown, 1.5f, true) };
                break;
            case PlantType.sunflower: // плодовитая
                genes = new List<Gene> {
                    new Gene(GeneType.Health, 6f, false), new Gene(GeneType.SeedFertility, 2f, true),
                    new Gene(GeneType.attackRange, 4f, false), new Gene(GeneType.attackDamage, 1.5f, false),
                    new Gene(GeneType.attackCooldown, 0.5f, true) };
                break;
        }
    }
}

[CreateAssetMenu(fileName = "PlantData", menuName = "GameCore/PlantData")]
public class PlantDataSO : ScriptableObject
{
    public PlantData plantData;
}
