/*
 * Base for popups: Close clears the opening screen's OpenedPopup only when it points to this
 * popup, then destroys the popup's object.
 */
using UnityEngine;

namespace GameCore
{
/// <summary>
/// Окно поверх экрана; его открывает BaseScreen.
/// </summary>
public class Popup : MonoBehaviour
{
    public BaseScreen ParentScreen { get; set; }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    public void Close()
    {
        if (ParentScreen != null && ParentScreen.OpenedPopup == gameObject)
        {
            ParentScreen.OpenedPopup = null;
        }
        Destroy(gameObject);
    }
}
}
