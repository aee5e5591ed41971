/*
 * When the app resumes from pause and the game-over screen is inactive, it freezes time, shows a
 * 3-2-1 countdown on real-time waits, then ramps timeScale from 0 to 1 over one second. isCounting
 * blocks overlapping starts, and isPaused remembers the last pause state so only a pause-to-resume
 * change starts a countdown.
 */
using System.Collections;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using UnityEngine;

public class ResumeCountdown : MonoBehaviour
{
    [SerializeField]
    private TextAdapter _countdownText;

    [SerializeField]
    private GameOverScreen _gameOverScreen;

    private bool isPaused;

    private bool isCounting;


    private bool _hasFocus = true;

    void OnApplicationPause(bool pauseStatus)
    {
        // Only the change from paused to resumed counts; repeated false calls do nothing.
        if (isPaused == true && pauseStatus == false)
        {
            if (_gameOverScreen.isActiveAndEnabled == false)
            {
                StartCountdown();
            }
        }
        isPaused = pauseStatus;
    }

    public void StartCountdown()
    {
        if (isCounting)
            return;

        isCounting = true;
        Time.timeScale = 0;
        // A ramp still running from the last countdown would raise time again.
        LeanTween.cancel(gameObject);
        StopAllCoroutines();
        StartCoroutine(CountdownCor());
    }

    private IEnumerator CountdownCor()
    {
        _countdownText.text = "3";
        _countdownText.gameObject.SetActive(true);
        Animate();
        // Real-time waits are needed because scaled WaitForSeconds would never finish at timeScale
        // 0.
        yield return new WaitForSecondsRealtime(1);

        _countdownText.text = "2";
        Animate();
        yield return new WaitForSecondsRealtime(1);

        _countdownText.text = "1";
        Animate();
        yield return new WaitForSecondsRealtime(1);

        _countdownText.gameObject.SetActive(false);
        LeanTween.cancel(this.gameObject);
        // The ramp ignores time scale, since it has to advance while timeScale is still 0.
        LeanTween.value(this.gameObject, 0, 1, 1).setEase(LeanTweenType.easeInOutSine).setOnUpdate((float val) =>
        {
            Time.timeScale = val;
        }).setIgnoreTimeScale(true);

        // isCounting clears as the ramp starts, so a new countdown can begin mid-ramp; the cancel
        // in StartCountdown then stops that ramp.
        isCounting = false;
    }

    void Animate()
    {
        // Each digit pops from 1.3 to 1 over 0.3 seconds of real time.
        _countdownText.transform.localScale = Vector3.one * 1.3f;
        LeanTween.scale(_countdownText.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutElastic).setIgnoreTimeScale(true);
    }
}
