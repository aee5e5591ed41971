/*
 * Offers a continue after failing, with a rewarded-video button, a skip button and a fill bar that
 * empties over Cooldown seconds. Enabling records the start time and starts a ping-pong scale on
 * the video button; disabling cancels it. The result goes out through the static Continue event:
 * true when the video reports completion, false on skip, an incomplete video or the timer running
 * out.
 */
using System;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public class ContinueScreen : MonoBehaviour
{
    public bool Squeeze = true;
    public float Cooldown = 4;

    [SerializeField]
    private Button RVButton;

    [SerializeField]
    private Button SkipButton;

    [SerializeField]
    private TextAdapter _scoreText;

    [SerializeField]
    private Image fillBack;

    [SerializeField]
    private Image fillFront;

    private float _startTime;

    /// <summary>
    /// Listeners receive true to continue the run and false to end it.
    /// </summary>
    public static event Action<bool> Continue;

    void Start()
    {
        RVButton.onClick.AddListener(OnRvClicked);
        SkipButton.onClick.AddListener(OnSkip);

        // Lobby buttons are hidden through SharedUi when this screen first starts.
        MonoSingleton<SharedUi>.instance.HideLobbyButtons();
    }

    private void OnSkip()
    {
        GameOver();
    }

    public void Show(int score)
    {
        _scoreText.text = score.ToString("N0");
        gameObject.SetActive(true);
    }
    void AnimateRVButton()
    {
        // Resetting to 1 first keeps a re-shown screen from starting its loop at a mid-tween
        // scale.
        RVButton.transform.localScale = Vector3.one;

        if (Squeeze)
        {
            // Squeeze narrows the button to 0.85 while stretching it to 1.2 vertically; otherwise
            // both axes grow to 1.2.
            LeanTween.scale(RVButton.gameObject, new Vector3(0.85f, 1.2f, 1), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
        }
        else
        {
            LeanTween.scale(RVButton.gameObject, new Vector3(1.2f, 1.2f, 1), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
        }
    }

    private void OnEnable()
    {
        _startTime = Time.time;
        AnimateRVButton();
    }

    private void OnDisable()
    {
        LeanTween.cancel(RVButton.gameObject);
    }

    public void OnRvClicked()
    {
        IronSourceManager.instance.ShowRV(RVCompleted);
    }

    public void RVCompleted(bool completed)
    {
        if (completed == true)
        {
            Continue(true);
        }
        else
        {
            GameOver();
        }
    }

    private void GameOver()
    {
        Continue.SafeInvoke(false);
    }

    private void Update()
    {
        // Runs from 0 to 1 over Cooldown; with Cooldown 4, one second in gives 0.25 and the front
        // bar at 0.75.
        float rate = (Time.time - _startTime) / Cooldown;

        if (rate >= 1)
        {
            GameOver();
            return;
        }

        fillFront.fillAmount = 1 - rate;
        if (fillBack != null)
        {
            // The back bar stays 0.007 ahead of the front so a sliver of it shows behind.
            fillBack.fillAmount = fillFront.fillAmount + 0.007f;
        }


    }
}
