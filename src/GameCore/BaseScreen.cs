/*
 * Instantiates a popup prefab under the screen and links the popup back to it; the prefab must
 * carry a T.
 */
using UnityEngine;

namespace GameCore
{
/// <summary>
/// Экран, открывающий окна из префабов.
/// </summary>
public class BaseScreen : MonoBehaviour
{
    public GameObject OpenedPopup;

    public T OpenPopup<T>(GameObject popupPrefab) where T : Popup
    {
        GameObject obj = Instantiate(popupPrefab, transform);
        T popup = obj.GetComponent<T>();
        popup.ParentScreen = this;
        return popup;
    }
}
}
