/*
 * Adds no members of its own; all of its behaviour comes from the base Popup.
 */
using TMPro;
using UnityEngine;

namespace GameCore
{
public class LoadingPopup : Popup
{
}
}
