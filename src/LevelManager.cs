/*
 * Runs a level of the wheel game. It picks the level's data, sets ammo and the slime setup, spins
 * the wheel, and ends the level with an explosion when the slime manager reports full growth. Init
 * must run first; it subscribes to game, slime and shot events, initializes the slime manager and
 * raises gravity. Levels 1–10 come from predefined children; later levels draw from a set of five
 * random levels, one per configured difficulty. Wheel speed either follows a repeating animation
 * curve read in Update or is tweened through the speed list by a self-restarting coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Logic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class LevelManager : MonoBehaviour
{
    [SerializeField]
    private Transform _predefinedLevelsContainer;

    [SerializeField]
    private Transform _randomLevelsContainer;

    /// <summary>
    /// Taken from GameManager.SavedLevel in Init; StartLevel's argument does not change it, and it
    /// feeds the level-up score and LevelCompleted.
    /// </summary>
    private int _currentLevel;
    private int _currentAmmo;
    private LevelData _currentLevelData;
    [SerializeField]
    private SlimeManager _slimeManager;
    [SerializeField]
    private ParticleSystem _explosionParticles;
    [SerializeField] private SlimeBallController _slimeController;

    public static event Action<int, int> LevelCompleted;
    public static event Action<int> SetAmmo;
    public static event Action AmmoConsumed;
    public static event Action Explosion;
    public static event Action<int> ScoreAdded;
    public static event Action<List<LevelSave>> LevelSetGenerated;
    [SerializeField]
    private GameObject _explosionSound;
    [SerializeField]
    private SpriteRenderer _background;
    /// <summary>
    /// Keeps SetWheelRotation rescheduling itself; the explosion sequence clears it.
    /// </summary>
    private bool _isSpinning = false;

    private bool _readCurve = false;
    private float _curveStartTime;
    private int _speedIndex;
    private int _speedDirection = 1;
    /// <summary>
    /// Seconds since the last hit, grown in Update and reset in OnHit after scoring.
    /// </summary>
    float _hitInterval = 0;
    [SerializeField] GameObject _bossStartNotifier;

    public static LevelManager instance = null;

    [SerializeField]
    private int[] _levelSetDifficulties;

    /// <summary>
    /// Static, so it outlives this instance; set on a miss, cleared on full growth or a debug level
    /// change.
    /// </summary>
    private static LevelData _savedFailedLevel = null;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Once true, ConstantlyShake stops at its next restart.
    /// </summary>
    private bool _hasExploded = false;
    /// <summary>
    /// Set to the slime index of a boss level (index above 9); non-zero makes the explosion discard
    /// the current level set.
    /// </summary>
    private int _currentBoss;
    private List<LevelSave> CurrentLevelsSet;

    public void Init(List<LevelSave> levelsSet = null)
    {
        CurrentLevelsSet = levelsSet;
        _currentLevel = GameManager.SavedLevel;
        GameManager.StartLevel += StartLevel;
        GameManager.DebugLevel += OnDebugLevelChanged;
        SlimeManager.SlimeFullyGrown += OnSlimefullyGrown;
        SlimeManager.SlimeHit += OnHit;
        SlimeShotController.Miss += SaveFailedLevel;
        SlimeShotController.AmmoConsumed += OnAmmoConsumed;
        _slimeManager.Init();
        // Roughly three times Earth gravity; the explosion later raises it to 229.81.
        Physics.gravity = Vector3.down * 29.81f;
    }

    public void OnContinue()
    {
        // Grants one extra shot and clears every side marked bad, found by a scene-wide search.
        _currentAmmo++;
        SetAmmo.SafeInvoke(_currentAmmo);
        var badColors =
            FindObjectsOfType<BarrelSideColor>().ToList().FindAll(c => c.IsBad);
        foreach (var color in badColors)
        {
            color.Reset();
        }
    }

    void SaveFailedLevel()
    {
        _savedFailedLevel = _currentLevelData;
    }


    void OnDestroy()
    {
        GameManager.StartLevel -= StartLevel;
        GameManager.DebugLevel -= OnDebugLevelChanged;
        SlimeManager.SlimeFullyGrown -= OnSlimefullyGrown;
        SlimeShotController.AmmoConsumed -= OnAmmoConsumed;
        SlimeShotController.Miss -= SaveFailedLevel;
        SlimeManager.SlimeHit -= OnHit;
    }

    private void OnDebugLevelChanged()
    {
        _savedFailedLevel = default(LevelData);
    }

    int GetDifficultyIndex(int level)
    {

        // Maps a level to 1–5, e.g. level 7 gives 2 and level 10 gives 5.
        var difficulty = level % 5;
        if (difficulty == 0)
            difficulty = 5;
        return difficulty;
    }

    void GenerateLevelsSet(int startLevel)
    {
        CurrentLevelsSet = new List<LevelSave>();

        // Needs at least five difficulty entries, each a 1-based child index of the random levels
        // container.
        for (int i = 0; i < 5; i++)
        {
            var set = new LevelSave();
            set.Difficulty = _levelSetDifficulties[i];
            var randomLevelRoot = _randomLevelsContainer.GetChild(set.Difficulty - 1);
            // Integer Random.Range excludes the maximum, so the pick is any child from 0 to
            // childCount-1.
            set.LevelIndex = Random.Range(0, randomLevelRoot.childCount);
            CurrentLevelsSet.Add(set);
        }

        LevelSetGenerated.SafeInvoke(CurrentLevelsSet);
    }

    public void StartLevel(int level)
    {
        // Levels 1 to 10 use predefined child level-1, so level must be at least 1.
        if (level <= 10)
        {
            _currentLevelData = _predefinedLevelsContainer.GetChild(level - 1).GetComponent<Level>().levelData;
        }
        else
        {
            //base it on the level generated from the saved game manager. if not, generate it now
            if (CurrentLevelsSet == null)
            {
                // Generated lazily when Init received no set or a boss completion cleared it.
                GenerateLevelsSet((_currentLevel % 5) + 1);
            }

            // Maps the level to a set slot 0–4, e.g. level 13 gives slot 2 and level 15 gives slot
            // 4.
            var index = level % 5;
            if (index == 0)
                index = 5;
            index--;
            var difficulty = CurrentLevelsSet[index].Difficulty;
            var randomLevelRoot = _randomLevelsContainer.GetChild(difficulty - 1);
            _currentLevelData =
                randomLevelRoot.GetChild(CurrentLevelsSet[index].LevelIndex).GetComponent<Level>().levelData;
        }

        _currentAmmo = _currentLevelData.Ammo;
        SetAmmo.SafeInvoke(_currentLevelData.Ammo);

        _speedIndex = 0;

        _slimeManager.SetTargetHitCount(_currentLevelData.Ammo);
        var slimeIndex = _currentLevelData.SlimeIndex;
        // Must precede the boss check, because GetSlimeColor reads the index stored here.
        _slimeController.SetSlimeMaterial(slimeIndex);
        if (slimeIndex > 9)
        {
            _currentBoss = slimeIndex;
            // Background is 25% slime color and 75% white.
            _background.color = Color.Lerp(SlimeBallController.instance.GetSlimeColor(), Color.white, 0.75f);
            _bossStartNotifier.SetActive(true);
            Destroy(_bossStartNotifier, 2.6f);
        }

        StartCoroutine(DelayedStartLevel(level));
    }

    /// <summary>
    /// Waits 0.3 s before spinning and another 0.1 s before pre-coloring barrel sides.
    /// </summary>
    IEnumerator DelayedStartLevel(int level)
    {
        yield return new WaitForSeconds(.3f);
        SetWheelBehavior();
        yield return new WaitForSeconds(.1f);
        FerrisWheelController.instance.SetNumberOfPreColored(_currentLevelData.BarrelSides);
    }

    public void SetWheelBehavior()
    {
        _isSpinning = true;
        _speedDirection = 1;
        if (Random.value < 0.5f)
        {
            _speedDirection = -1;
        }
        // A curve needs more than one key to drive speed; otherwise the stepped speed list is
        // used.
        if (_currentLevelData.SpeedCurve.length > 1)
        {
            _curveStartTime = Time.time;
            _readCurve = true;
        }
        else
        {
            _readCurve = false;
            StartCoroutine(SetWheelRotation());
        }
    }

    public void OnAmmoConsumed()
    {
        _currentAmmo--;
        AmmoConsumed.SafeInvoke();
        // With one shot left, a continuous shake and vibration loop starts.
        if (_currentAmmo == 1)
        {
            StartCoroutine(ConstantlyShake());
        }
    }

    /// <summary>
    /// Every 0.1 s shakes by up to 0.2 and vibrates, then starts itself again until the explosion
    /// flag is set.
    /// </summary>
    IEnumerator ConstantlyShake()
    {
        if (_hasExploded)
        {
            yield break;
        }

        yield return new WaitForSeconds(.1f);

        Shakeable.instance.Shake(Random.value * 0.2f);
        DeviceVibration.Vibrate(0.1f);
        StartCoroutine(ConstantlyShake());
    }

    public int GetAmmo()
    {
        return _currentAmmo;
    }

    IEnumerator SetWheelRotation()
    {
        // Cycles the list, e.g. with 3 speeds the fourth change uses Speeds[0]; an empty list
        // makes the modulo throw.
        int speedIndex = _speedIndex % _currentLevelData.Speeds.Length;
        // Tweens from the wheel's current speed to the target, e.g. speed 40, multiplier 1.5 and
        // direction -1 give -60.
        LeanTween.value(gameObject, FerrisWheelController.instance.GetSpeed(),
            _currentLevelData.Speeds[speedIndex] * _currentLevelData.SpeedMultiplier * _speedDirection,
            _currentLevelData.SpeedTransitionDuration).setEaseInOutSine().setOnUpdate(val =>
            {
                FerrisWheelController.instance.SetSpeed(val);
            });
        _speedIndex++;
        yield return new WaitForSeconds(_currentLevelData.TimeBetweenSpeedChange);
        if (_isSpinning)
        {
            StartCoroutine(SetWheelRotation());
        }
    }

    void OnHit()
    {
        // Score depends on seconds since the previous hit.
        ScoreAdded.SafeInvoke(ScoreLogic.GetScoreFromHit(_hitInterval));
        _hitInterval = 0;
    }

    void OnSlimefullyGrown()
    {
        _savedFailedLevel = null;
        StartCoroutine(ExplosionSequence());
    }

    IEnumerator ExplosionSequence()
    {
        Explosion.SafeInvoke();
        _explosionSound.SetActive(true);
        _hasExploded = true;
        if (_explosionParticles != null)
        {
            _explosionParticles.Play();
        }

        Physics.gravity = Vector3.down * 229.81f;
        yield return new WaitForSeconds(.1f);
        ScoreAdded.SafeInvoke(ScoreLogic.GetScoreFromLevelUp(_currentLevel));
        yield return new WaitForSeconds(.1f);
        _readCurve = false;
        _isSpinning = false;
        // Clearing the set after a boss makes the next random level generate a fresh set.
        if (_currentBoss != 0)
        {
            CurrentLevelsSet = null;
        }

        LevelCompleted.SafeInvoke(_currentLevel, _currentBoss);
    }

    void Update()
    {
        _hitInterval += Time.deltaTime;

        if (!_readCurve)
        {
            return;
        }
        
        float cycleDuration = _currentLevelData.TimeBetweenSpeedChange;
        // The curve is read at the phase within a repeating cycle, e.g. a 4 s cycle after 6 s
        // evaluates at 0.5.
        float speed =_currentLevelData.SpeedCurve.Evaluate((Time.time - _curveStartTime) % cycleDuration / cycleDuration);

        if (FerrisWheelController.instance != null)
        {
            FerrisWheelController.instance.SetSpeed(speed * _currentLevelData.SpeedMultiplier * _speedDirection);
        }
    }
}
