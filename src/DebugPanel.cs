/*
 * Debug overlay whose button toggles a panel, plus, when an IronSourceManager exists, a button
 * that flips its Deliver flag and shows the state as "Ads On" or "Ads Off". It destroys itself
 * when a GameConfiguration instance exists with DebugMode off.
 */
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MonoBehaviour
{

    [SerializeField]
    private GameObject _panel;
    [SerializeField]
    private Button _toggleButton;
    [SerializeField]
    private Button _adsButton;
    [SerializeField]
    private TextAdapter _adsBtnText;

    private bool isOpened;

    private void Start()
    {
        _toggleButton.onClick.AddListener(OnTogglePanel);


        // With no GameConfiguration instance the panel is kept.
        if (GameConfiguration.instance != null)
        {
            if (GameConfiguration.DebugMode == false)
            {
                // Destroy takes effect at the end of the frame, so the rest of Start still runs.
                Destroy(gameObject);
            }
        }

        if (IronSourceManager.instance == null)
        {
            // With no ad manager the ads button is removed and its handler is never attached.
            Destroy(_adsButton.gameObject);
            return;
        }
        _adsButton.onClick.AddListener(OnToggleAds);
        _adsBtnText.text = IronSourceManager.instance.Deliver ? "Ads On" : "Ads Off";

    }

    private void OnToggleAds()
    {
        bool deliver = !IronSourceManager.instance.Deliver;
        IronSourceManager.instance.Deliver = deliver;
        _adsBtnText.text = deliver ? "Ads On" : "Ads Off";
    }

    private void OnTogglePanel()
    {
        isOpened = !isOpened;
        _panel.SetActive(isOpened);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
