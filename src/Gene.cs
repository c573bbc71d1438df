using System;
using UnityEngine;

[Serializable]
public class Gene
{
    public GeneType type;         // Тип гена
    public float value;           // Значение характеристики
    public bool isDominant;       // Доминантный или рецессивный ген
    public string geneName;       // Название гена (для отладки)
    
    /// <summary>
    /// An empty or null name falls back to the gene type name.
    /// </summary>
    public Gene(GeneType type, float value, bool isDominant, string geneName = "")
    {
        this.type = type;
        this.value = value;
        this.isDominant = isDominant;
        this.geneName = string.IsNullOrEmpty(geneName) ? type.ToString() : geneName;
    }
    
    // Клонирование гена
    public Gene Clone()
    {
        // A new Gene object, so mutating the copy leaves the parent gene unchanged.
        return new Gene(type, value, isDominant, geneName);
    }
    
    // Переопределение ToString для удобства отладки
    public override string ToString()
    {
        return $"{geneName}: {value:F2} ({(isDominant ? "Доминантный" : "Рецессивный")})";
    }
}
