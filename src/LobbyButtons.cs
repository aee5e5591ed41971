/*
 * Lobby sound toggle and rate-us button. The sound state is loaded from PlayerPrefs
 * "SoundSettings" (default 1), applied as the global AudioListener volume, saved back and used to
 * pick the button sprite. Rate-us opens the configured URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyButtons : MonoBehaviour
{
    [SerializeField]
    private Sprite[] _soundBtnStates;

    [SerializeField]
    private Image _buttonImage;

    [SerializeField]
    private string _facebookPageURL;

    [SerializeField]
    private Button _rateUsButton;

    [SerializeField]
    private Button _noAdsButton;


    private int _sound = 1;
    // Use this for initialization
    void Start()
    {
        // The value is applied and saved at once, so the volume matches the stored setting from
        // the first frame.
        _sound = PlayerPrefs.GetInt("SoundSettings", 1);
        ApplySoundChange();

        _rateUsButton.onClick.AddListener(OnRateUs);
    }

    private void OnRateUs()
    {
        Application.OpenURL(_facebookPageURL);
    }

    public void ToggleSound()
    {
        // Any stored value other than 0 becomes 0 on toggle.
        if (_sound == 0)
        {
            _sound = 1;
        }
        else
        {
            _sound = 0;
        }

        ApplySoundChange();
    }

    void ApplySoundChange()
    {
        AudioListener.volume = _sound;
        PlayerPrefs.SetInt("SoundSettings", _sound);
        // _sound indexes the sprites, so _soundBtnStates needs entries for 0, muted, and 1.
        _buttonImage.sprite = _soundBtnStates[_sound];
    }

}
