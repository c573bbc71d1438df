using System;
using System.Reflection;
using UnityEngine;
namespace GameCore
{
    [Serializable]
    [CreateAssetMenu(fileName = "GameCurrentState", menuName = "GameCore/Game Current State")]
    public class GameCurrentState : ScriptableObject
    {
        public int coins = 10;
        public bool SoilTypeAridIsOpen;
        public bool SoilTypeCorruptedIsOpen;
        public bool GeneAridIsOpen;
        public bool TutorialShow;
        public bool TutorialLevelShow;
        public bool StartCartoonCountdown;
        public int curLevel;
        public delegate void ChangeHandler();
        public event ChangeHandler StateChanged;
        /// <summary>
        /// Sets coins to 30 rather than the field default of 10. The tutorial and countdown flags
        /// are left as they are, and StateChanged is not raised.
        /// </summary>
        public void ResetStats()
        {
            curLevel = 0;
            coins = 30;
            GeneAridIsOpen = false;
            SoilTypeAridIsOpen = false;
            SoilTypeCorruptedIsOpen = false;
        }
        /// <summary>
        /// Looks up a public field by its exact name, and an unknown name does nothing. A value
        /// that parses as an integer is added to the field, so the field must be an int: with coins
        /// 10, "5" gives 15 and "-3" gives 7. Any other value is converted to the field's type and
        /// replaces it, so "true" sets a flag.
        /// </summary>
        public void SetState(string specName, string value)
        {
            FieldInfo fieldInfo = typeof(GameCurrentState).GetField(specName);
            if (fieldInfo != null)
            {
                int n = 0;

                if (Int32.TryParse(value, out n))
                {
                    fieldInfo.SetValue(this,(int) fieldInfo.GetValue(this) + n);
                }
                else
                {
                    fieldInfo.SetValue(this, Convert.ChangeType(value, fieldInfo.FieldType));
                }
                // Raised only when the field was found.
                StateChanged?.Invoke();
            }
        }
        /// <summary>
        /// Returns the field's current value as text. An unknown name logs an error and returns an
        /// empty string.
        /// </summary>
        public string GetState(string specName)
        {
            FieldInfo fieldInfo = typeof(GameCurrentState).GetField(specName);
            if (fieldInfo != null)
            {
                return fieldInfo.GetValue(this).ToString();
            }
            Debug.LogError("Переменная "+ specName + ": Переменная не найдена!");
            return "";
        }
    }
}
