/*
 * Inventory asset holding a list of items.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "InventaryData", menuName = "GameCore/InventaryData")]
public class InventaryData : ScriptableObject
{
    public List<ItemData> Items = new();
}
