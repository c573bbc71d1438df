/*
 * Left menu popup subclass that adds an OnPlayButtonPressed entry point for a button.
 */
using TMPro;
using UnityEngine;

namespace GameCore
{
public class LeftMenuPopupPersonData : LeftMenuPopup
{

    protected override void Awake()
    {
        base.Awake();
    }

    public void OnPlayButtonPressed()
    {
    }
}
}
