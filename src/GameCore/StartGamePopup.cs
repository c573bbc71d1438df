/*
 * Pre-level popup: LoadLevelData stores the location name, asks FileUtils to load that level, then
 * shows the localized name and the location sprite; the play button runs the attached
 * ScreenTransition.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore
{
public class StartGamePopup : Popup
{
    [SerializeField]
    private TextMeshProUGUI levelText;

    [SerializeField]
    private Image LocationImage;

    [SerializeField]
    private GameObject goalPrefab;

    [SerializeField]
    private GameObject playButton;

    private string LocationName;

    protected override void Awake()
    {
        base.Awake();
    }

    public void LoadLevelData(string locationName, Sprite locationSprite)
    {
        LocationName = locationName;
        // The level is loaded as soon as the popup is filled in, not when play is pressed.
        FileUtils.LoadLevel(LocationName);
        levelText.text = LocalizationManager.Instance.GetLocalizedValue(LocationName);
        LocationImage.sprite = locationSprite;
    }

    public void OnPlayButtonPressed()
    {
        GetComponent<ScreenTransition>().PerformTransition();
    }
}
}
