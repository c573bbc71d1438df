/*
 * Alert popup that shows a text message and, once given a sprite, an image; both of its buttons
 * just close it through the base Popup.
 */
using TMPro;
using UnityEngine;

namespace GameCore
{
public class AlertPopup : Popup
{
    [SerializeField]
    private TextMeshProUGUI textLabel;
    [SerializeField]
    private GameObject image;

    protected override void Awake()
    {
        base.Awake();
    }

    public void OnButtonPressed()
    {
        Close();
    }

    public void OnCloseButtonPressed()
    {
        Close();
    }

    /// <summary>
    /// The image object is made visible only here, after its sprite is assigned.
    /// </summary>
    public void SetImage(Sprite sprite)
    {
        image.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        image.SetActive(true);
    }

    public void SetText(string text)
    {
        textLabel.text = text;
    }
}
}
