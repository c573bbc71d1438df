/*
 * Asset holding a level's location name and background sprite, created from the GameCore/Level
 * entry of the asset menu.
 */
using UnityEngine;

namespace GameCore
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "LevelInfo", menuName = "GameCore/Level", order = 1)]
    public class LevelInfo : ScriptableObject
    {
        public string LocationName;
        public Sprite BackgroundSprite;

        public void Initialize()
        { 
            
        }
    }
}
