// Stand-in for TextMeshPro (TMPro): not its code. Text components that only hold their text;
// nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        [SerializeField] protected string m_text = "";
        public string text { get => m_text; set => m_text = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
