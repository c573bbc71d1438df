/*
 * End-of-game popup: SetPupapData switches between a win layout (radial and fermer shown,
 * localized "Complete" header) and a lose layout (only the lose image, "Lose" header). On Start it
 * plays its AudioSource when the sound_enabled preference is 1, and both of its buttons run the
 * attached ScreenTransition.
 */
using TMPro;
using UnityEngine;

namespace GameCore
{
public class EndGamePopup : Popup
{

    protected override void Awake()
    {
        base.Awake();
    }

    [SerializeField]
    private TextMeshProUGUI HeaderText;
    [SerializeField]
    private GameObject fermer;
    [SerializeField]
    private GameObject radial;
    [SerializeField]
    private GameObject loseImage;
 
    protected override void Start()
    {
        base.Start();
    
        // GetInt returns 0 for a missing key, so sound stays off until the preference is set.
        if (PlayerPrefs.GetInt("sound_enabled") == 1)
        {
            GetComponent<AudioSource>().Play();
        }
    }

    public void OnCloseButtonPressed()
    {
        GetComponent<ScreenTransition>().PerformTransition();
    }

    public void OnReplayButtonPressed()
    {
        // Replay acts only when the parent screen is a GameScreen, and then also closes the popup.
        if (ParentScreen as GameScreen != null)
        {
            GetComponent<ScreenTransition>().PerformTransition();
            Close();
        }
    }

    public void SetPupapData(int settings, bool win)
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
        if (win)
        {
            radial.SetActive(true);
            fermer.SetActive(true);
            loseImage.SetActive(false);
            HeaderText.text = LocalizationManager.Instance.GetLocalizedValue("Complete");
        }
        else
        {
            HeaderText.text = LocalizationManager.Instance.GetLocalizedValue("Lose");
            radial.SetActive(false);
            fermer.SetActive(false);
            loseImage.SetActive(true);
        }
    }
}
}
