/*
 * On each GameManager.StartLevel it sets the header to "Level N", where each N covers five stages,
 * and colors five stage markers by position within that group. It also fades in a notifier showing
 * the stage number, or "Boss Fight!" on every fifth stage, and fades it out after 1.6 seconds.
 * Subscriptions made in Awake are removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using Assets.Scripts.UI;
using UnityEngine.UI;
using Assets.Game.Scripts.Logic;

public class LevelIndicator : MonoBehaviour
{
    [SerializeField]
    private TextAdapter _levelText;

    [SerializeField]
    private Image[] _progressBars;

    [SerializeField]
    private Image _bossProgressBar;

    [SerializeField]
    private Image _bossAvatar;

    [SerializeField]
    private Sprite[] _bossAvatars;

    [SerializeField]
    private TextAdapter _levelNotifierText;

    [SerializeField]
    private Color _completedColor;

    [SerializeField]
    private Color _uncompletedColor;

    private int requirement;
    private int currentStatus;

    [SerializeField]
    private Animator _bossAnimator;

    private void Awake()
    {
        GameManager.StartLevel += OnStartLevel;

        SlimeManager.LevelProgressed += LevelProgressed;
    }

    private void OnStartLevel(int i)
    {
        _levelText.text = LevelName(i);
        ResetProgressBar();

        ShowLevelText(i);
        SetProgressBars(i);
    }

    void SetProgressBars(int level)
    {
        // Position within the group of five: level 7 gives 1 and marks markers 0 and 1 complete,
        // while level 5 gives 4 and marks all five.
        int progresses = (level - 1) % 5;

        for (int i = 0; i < 5; i++)
        {
            _progressBars[i].color = (i <= progresses) ? _completedColor : _uncompletedColor;
        }
    }

    void SetBossLevelIndicator(int level)
    {
        // Level 7 gives 2/5 = 0.4; multiples of 5 give 0.
        _bossProgressBar.fillAmount = (level % 5) / 5f;

        // Levels 1–5 use avatar 0 and 6–10 avatar 1, wrapping after 25 levels, so _bossAvatars
        // needs at least five sprites.
        int avatarIndex = ((level - 1) / 5) % 5;
        _bossAvatar.sprite = _bossAvatars[avatarIndex];

        if (level % 5 == 0)
        {
            _bossAnimator.SetTrigger("Shake");
        }
    }

    string LevelName(int level)
    {
        // Level 5 gives Level 1 and level 6 gives Level 2.
        return string.Format("Level {0}", Mathf.CeilToInt(level / 5f));
    }

    void ShowLevelText(int level)
    {
        // Alpha is zeroed first so the fade always starts from invisible.
        Color c = _levelNotifierText.color;
        c.a = 0;
        _levelNotifierText.color = c;

        if (level % 5 != 0)
        {
            _levelNotifierText.text = "Level " + level.ToString("N0");
        }
        else
        {
            _levelNotifierText.text = "Boss Fight!";
        }
        GenericAnimations.FadeText(_levelNotifierText, 1, 0.5f);
        StartCoroutine(DelayedLevelNotifierHide());
    }

    IEnumerator DelayedLevelNotifierHide()
    {
        // WaitForSeconds uses scaled time, so a paused game delays the hide.
        yield return new WaitForSeconds(1.6f);
        GenericAnimations.FadeText(_levelNotifierText, 0, 0.5f);
    }

    void LevelProgressed(float percentage)
    {
    }

    void ResetProgressBar()
    {
    }
    private void OnDestroy()
    {
        GameManager.StartLevel -= OnStartLevel;

        SlimeManager.LevelProgressed -= LevelProgressed;
    }
}
