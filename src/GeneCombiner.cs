using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// Breeds two PlantData values: gene types from both parents are merged, then each gene may mutate.
/// </summary>
public class GeneCombiner : MonoBehaviour
{
    [Header("Настройки комбинации")]
    [Range(0f, 1f)]
    public float mutationChance = 0.1f; // Шанс мутации при комбинации генов
    [Range(0f, 0.5f)]
    public float mutationIntensity = 0.2f; // Интенсивность мутации
    
    // Комбинация растений
    public PlantData CombinePlants(PlantData plant1, PlantData plant2)
    {
        if (plant1 == null || plant2 == null)
        {
            Debug.LogError("Оба растения должны быть заданы!");
            return null;
        }
        
        PlantData childData = new PlantData();
        
        // Наследуем базовые параметры от родителя
        childData.plantName = plant1.plantName;
        childData.plantColor = plant2.plantColor;
        childData.plantSize = plant1.plantSize;
        childData.plantType = plant1.plantType;
        childData.sprite = plant1.sprite;
        childData.spriteSeed = plant1.spriteSeed;
        childData.spriteBoring = plant1.spriteBoring;
        // The generation counts from plant1 only.
        childData.generation = plant1.generation + 1;
        
        
        if (plant1.plantName == plant2.plantName)
        {
            childData.plantName = plant1.plantName;
        }
        
        // Комбинация генов
        childData.genes = CombineGeneSets(plant1.genes, plant2.genes);
        
        // Применяем случайные мутации
        ApplyMutations(childData.genes);
        
        // Вызываем событие, если оно подписано
        OnGenesCombined?.Invoke(plant1, plant2, childData);
        
        Debug.Log($"Создано новое растение: {childData.plantName}");
        LogGenes(childData.genes);
        
        return childData;
    }
    
    // Комбинирование наборов генов
    private List<Gene> CombineGeneSets(List<Gene> genes1, List<Gene> genes2)
    {
        List<Gene> result = new List<Gene>();
        
        // Собираем все типы генов из обоих наборов
        HashSet<GeneType> allTypes = new HashSet<GeneType>();
        foreach (var gene in genes1) allTypes.Add(gene.type);
        foreach (var gene in genes2) allTypes.Add(gene.type);
        
        // Обрабатываем каждый тип гена
        foreach (GeneType type in allTypes)
        {
            // Only the first gene of each type in each parent is used; duplicate types are
            // ignored.
            Gene gene1 = genes1.Find(g => g.type == type);
            Gene gene2 = genes2.Find(g => g.type == type);
            
            // Если оба родителя имеют этот ген
            if (gene1 != null && gene2 != null)
            {
                result.Add(CombineTwoGenes(gene1, gene2));
            }
            // Если только один родитель имеет этот ген
            else if (gene1 != null)
            {
                // Доминантные гены передаются всегда
                if (gene1.isDominant)
                {
                    result.Add(gene1.Clone());
                }
                else
                {
                    // Рецессивные гены передаются с меньшей вероятностью
                    if (Random.value > 0.8f)
                        result.Add(gene1.Clone());
                }
            }
            else if (gene2 != null)
            {
                if (gene2.isDominant)
                {
                    result.Add(gene2.Clone());
                }
                else
                {
                    if (Random.value > 0.8f)
                        result.Add(gene2.Clone());
                }
            }
        }
        
        return result;
    }
    
    // Комбинирование двух генов одного типа
    private Gene CombineTwoGenes(Gene gene1, Gene gene2)
    {
        bool isDominant;
        float value;
        string geneName;
        
        // Доминантность влияет на итоговые гены
        if (gene1.isDominant && gene2.isDominant)
        {
            // Оба гена доминантные - среднее значение
            isDominant = true;
            value = (gene1.value + gene2.value) / 2f;
        }
        else if (gene1.isDominant || gene2.isDominant)
        {
            // Один ген доминантный, другой нет - доминантный берет верх
            isDominant = true;
            
            // Баланс в пользу доминантного гена
            Gene dominantGene = gene1.isDominant ? gene1 : gene2;
            Gene recessiveGene = gene1.isDominant ? gene2 : gene1;
            
            // For example a dominant 0.8 and a recessive 0.4 give 0.6 + 0.1 = 0.7.
            value = (dominantGene.value * 0.75f + recessiveGene.value * 0.25f);
        }
        else
        {
            // Оба гена рецессивные - среднее значение
            isDominant = false;
            value = (gene1.value + gene2.value) / 2f;
        }
        
        // Название нового гена с указанием родительских генов
        if (Random.value > 0.5f)
        {
            geneName = gene1.geneName + "-" + gene2.geneName;
        }
        else
        {
            geneName = gene2.geneName + "-" + gene1.geneName;
        }
        
        return new Gene(gene1.type, value, isDominant, geneName);
    }
    
    // Случайные мутации генов
    private void ApplyMutations(List<Gene> genes)
    {
        for (int i = 0; i < genes.Count; i++)
        {
            // Проверяем шанс мутации для каждого гена
            if (Random.value < mutationChance)
            {
                Gene gene = genes[i];
                
                // Мутируем значение
                float mutation = Random.Range(-mutationIntensity, mutationIntensity);
                // Mutation clamps values to 0..1, so genes stored outside that range are forced
                // into it when they mutate.
                gene.value = Mathf.Clamp01(gene.value + mutation);
                
                // С некоторой вероятностью меняем доминантность
                if (Random.value < 0.3f)
                {
                    gene.isDominant = !gene.isDominant;
                }
                
                Debug.Log($"Мутация в гене {gene.type}! Новое значение: {gene.value:F2}");
            }
        }
    }
    
    // Вывод информации о генах в консоль
    private void LogGenes(List<Gene> genes)
    {
        Debug.Log("Гены потомка:");
        foreach (Gene gene in genes)
        {
            Debug.Log($"  {gene}");
        }
    }
    
    // Событие при комбинации генов
    public event OnGenesCombinedHandler OnGenesCombined;
    public delegate void OnGenesCombinedHandler(PlantData parent1, PlantData parent2, PlantData child);
}
