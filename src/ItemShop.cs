/*
 * Shop entry showing an item's localized caption, sprite and price; buying raises Buyed and flies
 * a copy of the entry away.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemShop : MonoBehaviour
{
    public TextMeshProUGUI captionText, priceText;
    public Image image;
    private int price;
    private ItemData itemData;
    
    [SerializeField] private GameObject buyButton, priceImage;

    public void Initialize(int price, ItemData itemData)
    {
        this.itemData = itemData;
        this.price = price;
        priceText.text = this.price.ToString();
        captionText.text = LocalizationManager.Instance.GetLocalizedValue(itemData.Name);
        image.sprite = itemData.sprite;
    }

    /// <summary>
    /// Static, so subscribers hear purchases from every entry; OnBuy deducts no coins itself and
    /// passes the price along.
    /// </summary>
    public static Action<ItemData, int> Buyed;
    
    /// <summary>
    /// Нажатие на кнопку "Купить"
    /// </summary>
    public void OnBuy()
    {
        // int.Parse throws if the coins state is not an integer string; coins equal to the price
        // suffice.
        if (int.Parse(Shop.Instance.State.GetState("coins")) >= price)
        {
            Buyed?.Invoke(itemData, price);
            
            GameObject fly = GameObject.Instantiate(gameObject, Shop.Instance.canvas.transform);
            fly.GetComponent<ItemShop>().DisableBuyElements();
            // Parented instantiation places the copy in local space, so its world position is
            // copied to start it over this entry.
            fly.transform.position = gameObject.transform.position;
            fly.AddComponent<FlyAndShrink>();
            fly.GetComponent<FlyAndShrink>().StartAnimation();
        }
    }

    /// <summary>
    /// Деактивация элементов покупки у копии,
    /// которая летит к инвентарю
    /// </summary>
    public void DisableBuyElements()
    {
        buyButton.SetActive(false);
        priceImage.SetActive(false);
    }
}
