/*
 * Asset wrapper holding one ItemData, created from the editor's GameCore menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ItemData", menuName = "GameCore/ItemData")]
public class ItemSO : ScriptableObject
{
    public ItemData ItemData;
}
