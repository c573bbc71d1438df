/*
 * Side-menu popup: a positive settings value hides the object named "Panel", destroys the parent
 * screen's previously opened popup and registers this one in its place.
 */
using TMPro;
using UnityEngine;

namespace GameCore
{
public class LeftMenuPopup : Popup
{

    protected override void Awake()
    {
        base.Awake();
    }

    public void SetPupapData(int settings, int dialog)
    {
        if (settings > 0)
        {
            GameObject.Find("Panel").SetActive(false);
            if (ParentScreen.OpenedPopup != null)
            {
                Destroy(ParentScreen.OpenedPopup);
            }
            ParentScreen.OpenedPopup = transform.gameObject;
        }
       
    }
}
}
