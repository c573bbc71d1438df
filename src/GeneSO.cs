/*
 * Asset that wraps a single Gene for use in the editor.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GeneData", menuName = "GameCore/GeneData")]
public class GeneSO : ScriptableObject
{
    public Gene Gene;
}
