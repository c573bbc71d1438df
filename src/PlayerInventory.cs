/*
 * Keeps one ItemView per item of the shared InventaryData, adding and removing views along with
 * the data. It listens to ItemView's static click event so that choosing one item clears the
 * others' marks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Инвентарь боя: строка ItemView на каждый предмет из InventaryData.
/// </summary>
public class PlayerInventory : MonoBehaviour
{
    public InventaryData InventaryData;
    [SerializeField] private ItemView itemViewPrefab;
    [SerializeField] private Transform content;
    private readonly List<ItemView> views = new List<ItemView>();

    void Start()
    {
        // The handler is added in Start and removed in OnDestroy, so the static event does not
        // keep calling a destroyed inventory.
        ItemView.Ckicked += OnSelectedItem;
    }

    void OnDestroy()
    {
        ItemView.Ckicked -= OnSelectedItem;
    }

    /// <summary>
    /// Помечен только выбранный предмет: с остальных строк отметка снимается.
    /// </summary>
    private void OnSelectedItem(ItemData item)
    {
        foreach (ItemView view in views) if (view.GetItem() != item) view.NotSelected();
    }

    public void LoadInventary()
    {
        // The list is rebuilt from scratch: the old views are destroyed first, so a second call
        // does not duplicate rows.
        foreach (ItemView view in views) Destroy(view.gameObject);
        views.Clear();
        foreach (ItemData item in InventaryData.Items) CreateView(item);
    }

    /// <summary>
    /// Складывает по имени; выведенное семя (поколение выше 0) получает свою строку.
    /// </summary>
    public void AddInventary(ItemData item)
    {
        if (item == null) return;
        if (!IsBred(item))
        {
            // An unbred item merges into the existing unbred entry with the same name through
            // ChangeCount, and no view is added.
            ItemData same = InventaryData.Items.Find(i => i.Name == item.Name && !IsBred(i));
            if (same != null)
            {
                same.ChangeCount(item.Count);
                return;
            }
        }
        // Bred seeds and new names get an entry and a view of their own, and the object passed in
        // is the one stored.
        InventaryData.Items.Add(item);
        CreateView(item);
    }

    public void RemoveItem(ItemData item)
    {
        InventaryData.Items.Remove(item);
        ItemView view = views.Find(v => v.GetItem() == item);
        if (view != null)
        {
            views.Remove(view);
            Destroy(view.gameObject);
        }
    }

    public void ClearInfoItem()
    {
        foreach (ItemView view in views) view.NotSelected();
    }

    private static bool IsBred(ItemData item)
    {
        // A seed with no plant data, or with generation 0, counts as unbred.
        return item.Type == ItemType.seed && item.plant != null && item.plant.generation > 0;
    }

    private void CreateView(ItemData item)
    {
        ItemView view = Instantiate(itemViewPrefab, content);
        view.Initialize(item);
        views.Add(view);
    }
}
