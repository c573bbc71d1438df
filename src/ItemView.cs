/*
 * UI slot that shows one inventory item's localised name, count and sprite. It marks itself as
 * selected and announces clicks. It refreshes its count when a matching item changes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemView : MonoBehaviour
{
    private ItemData item;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI countText;
    [SerializeField] private Image image;
    [SerializeField] private GameObject selectedCanv;
    public static event Action<ItemData> Ckicked;

    public void Initialize(ItemData item)
    {
        this.item = item;
        if(item.Type == ItemType.seed)
        {
            nameText.text = LocalizationManager.Instance.GetLocalizedValue(item.Name);
            // Seeds from later generations get the localised word for generation and the number
            // added. Generation 2 becomes "name generation 2" in the current language.
            if (item.plant.generation > 0)
            {
                nameText.text += " " + LocalizationManager.Instance.GetLocalizedValue("generation") + " " + item.plant.generation;
            }
        }
        else
        {
            nameText.text = LocalizationManager.Instance.GetLocalizedValue(item.Name);
        }
        countText.text = item.Count.ToString();
        // Falls back to the plant's seed sprite when the item has no sprite of its own.
        if (item.sprite != null)
        {
            image.sprite = item.sprite;
        }
        else
        {
            image.sprite = item.plant.spriteSeed;
        }

        // The static event's handler is removed again when the view is destroyed.
        ItemData.ChangedCount += OnChangedCount;
    }

    private void OnDestroy()
    {
        ItemData.ChangedCount -= OnChangedCount;
    }

    public void OnClick()
    {
        selectedCanv.SetActive(true);
        Ckicked?.Invoke(item); 
    }

    public void OnChangedCount(ItemData item)
    {
        // Matching is by name. Seed items of generation above 0 are never refreshed by this event.
        if (item.Name != this.item.Name){ return; };
        if (item.Type == ItemType.seed && item.plant.generation > 0) { return; }
        countText.text = item.Count.ToString();
    }

    /// <summary>
    /// Hides the selection marker that OnClick showed.
    /// </summary>
    public void NotSelected()
    {
        selectedCanv.SetActive(false);
    }

    public ItemData GetItem()
    {
        return item;
    }
}
