// A run of the game, from launch through its levels to game over, each case driven from a fresh
// launch as the example's commands do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Implements IDisposable because xUnit builds a new instance for each test and disposes it
/// afterwards, so each test gets its own console capture.
/// </summary>
public class GameRunTests : IDisposable
{
    /// <summary>
    /// Holds the original writer so Dispose can restore it. Without the restore, output from later
    /// tests would keep going into this test's discarded log.
    /// </summary>
    readonly TextWriter _console = Console.Out;
    /// <summary>
    /// Collects everything the game writes to the console during one test. Tests search it for
    /// lines such as "Ad: interstitial shown" and "Analytics: level up 4".
    /// </summary>
    readonly StringWriter _log = new StringWriter();

    public GameRunTests() => Console.SetOut(_log);

    public void Dispose() => Console.SetOut(_console);

    /// <summary>
    /// An object that exists but is inactive counts as not showing. Checking only whether the name
    /// exists would not catch a hidden panel.
    /// </summary>
    static bool Showing(string name) => EngineHost.LiveObjects.Any(go => go.name == name && go.activeInHierarchy);

    /// <summary>
    /// If no object has that name, GameObject.Find returns null and the GetComponent call throws,
    /// so a missing label fails the test at this point.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<TextAdapter>().text;

    /// <summary>
    /// Loads the progress again on every access. Each assertion therefore sees the latest save, not
    /// a copy taken earlier.
    /// </summary>
    static PlayerProgress Saved => PlayerProgression.LoadPlayerProgress();

    /// <summary>
    /// The index follows the order of Commands.WheelSides(), which the other tests treat as side 0
    /// to 11 around the wheel.
    /// </summary>
    static BarrelSideColor Side(int i) => Commands.WheelSides()[i].GetComponent<BarrelSideColor>();

    /// <summary>
    /// A shot waiting to fire has a kinematic Rigidbody, and firing turns that off. SingleOrDefault
    /// gives null when no shot is loaded and throws if two are loaded at once.
    /// </summary>
    static SlimeShotController Loaded() => Object.FindObjectsOfType<SlimeShotController>().SingleOrDefault(s => s.Rigidbody.isKinematic);

    /// <summary>The ammo row: 'o' for a unit left, 'x' for a used one.</summary>
    static string Ammo()
    {
        var display = Object.FindObjectOfType<AmmoDisplay>();
        // Any unit whose colour is neither the available nor the unavailable colour shows as '?',
        // so an unexpected state still fails the string comparison. With no units at all the
        // result is "".
        return string.Concat(display.GetComponentsInChildren<Image>().Select(u => u.color == display.AvailableColor ? 'o' : u.color == display.UnavailableColor ? 'x' : '?'));
    }

    static void Play()
    {
        // One second is enough for the lobby to finish opening. By then the wheel has pre-coloured
        // its sides, which happens after about 0.85 s.
        Commands.Execute("wait 1");
        Assert.Null(Commands.Click("Play"));
        // Half a second lets all the ammo units appear and the first shot load. The Play test
        // shows both are done 0.35 s after the click.
        Commands.Execute("wait 0.5");
    }

    /// <summary>
    /// Fires one shot at each given side in order. The 0.2 s gap between shots leaves time for the
    /// next shot to load.
    /// </summary>
    static void Shoot(params int[] sides)
    {
        foreach (var side in sides)
        {
            Assert.Null(Commands.Click("Shoot"));
            Assert.Null(Commands.Hit(side));
            Commands.Execute("wait 0.2");
        }
    }

    [Fact]
    public void LaunchShowsTheLobbyOverLevelOneWithTheWheelSpinningThenPreColoured()
    {
        Commands.Launch();
        // Launch leaves the game in scene 2 with the lobby open over level 1.
        Assert.Equal(2, EngineHost.SceneIndex);
        Assert.True(Lobby.instance.isShowing && Showing("LobbyPanel"));
        Assert.Equal("Level 1", Text("LevelText"));
        Assert.Equal("Level 1", Text("LevelNotifier"));
        var bars = GameObject.Find("ProgressBars").GetComponentsInChildren<Image>();
        // A bar painted green (0.3, 0.9, 0.3) is lit. Level 1 lights only the first of the five.
        Assert.Equal(new[] { true, false, false, false, false }, bars.Select(b => b.color == new Color(0.3f, 0.9f, 0.3f)));
        // The wheel is still at 0.25 s and turning by 0.35 s, so it starts somewhere between those
        // two times.
        Commands.Execute("wait 0.25");
        Assert.Equal(0, FerrisWheelController.instance.GetSpeed());
        Commands.Execute("wait 0.1");
        Assert.NotEqual(0, FerrisWheelController.instance.GetSpeed());
        Assert.DoesNotContain(Commands.WheelSides(), s => s.GetComponent<BarrelSideColor>().IsColored);
        Commands.Execute("wait 0.5");
        // At first no side is coloured. By 0.85 s level 1 has coloured sides 0, 4 and 8 of its 12.
        Assert.Equal(new[] { 0, 4, 8 }, Enumerable.Range(0, 12).Where(i => Side(i).IsColored));
    }

    [Fact]
    public void PlayHidesTheLobbyThenAmmoAppearsOneByOneAndAShotLoads()
    {
        Commands.Launch();
        Commands.Execute("wait 1");
        // Before Play there are no ammo units at all and no loaded shot.
        Assert.Equal("", Ammo());
        Assert.Null(Loaded());
        Commands.Click("Play");
        Assert.False(Showing("LobbyPanel"));
        Commands.Execute("wait 0.05");
        // The units appear one at a time. At 0.05 s there are between one and three, and by 0.35 s
        // all four are there with a shot loaded.
        Assert.InRange(Ammo().Length, 1, 3);
        Commands.Execute("wait 0.3");
        Assert.Equal("oooo", Ammo());
        Assert.NotNull(Loaded());
    }

    [Fact]
    public void ShootFiresTheLoadedShotUsesAUnitAndLoadsTheNextUntilAmmoIsOut()
    {
        Commands.Launch();
        Play();
        var first = Loaded();
        Commands.Click("Shoot");
        Commands.Execute("wait 0.1");
        // The fired shot is no longer kinematic and moves upward. A different shot is now loaded,
        // and one of the four units shows as used.
        Assert.False(first.Rigidbody.isKinematic);
        Assert.True(first.Rigidbody.velocity.y > 0);
        Assert.Equal("xooo", Ammo());
        Assert.NotNull(Loaded());
        Assert.NotSame(first, Loaded());
        // Four more clicks make five in total against four units. The last click fires nothing, so
        // only four shot objects ever exist.
        for (int i = 0; i < 4; i++) { Commands.Click("Shoot"); Commands.Execute("wait 0.1"); }
        Assert.Equal("xxxx", Ammo());
        Assert.Null(Loaded());
        Assert.Equal(4, Object.FindObjectsOfType<SlimeShotController>().Length);
    }

    [Fact]
    public void HitOnAPlainSideColoursItScoresGrowsTheBallAndPushesItsNodes()
    {
        Commands.Launch();
        Play();
        float progress = 0;
        // The handler keeps the most recent progress value the event reported.
        Action<float> onProgress = p => progress = p;
        SlimeManager.LevelProgressed += onProgress;
        Commands.Click("Shoot");
        Commands.Hit(1);
        Assert.True(Side(1).IsColored && !Side(1).IsBad);
        Assert.NotNull(GameObject.Find("SuccessShot(Clone)"));
        Assert.True(GameObject.Find("Score").transform.localScale.x > 1.01f);
        Commands.Execute("wait 0.5");
        // The event is static, so the handler is removed here; otherwise it would stay subscribed
        // and keep running in later tests.
        SlimeManager.LevelProgressed -= onProgress;
        Assert.Equal(5.5f, Camera.main.orthographicSize, 3);
        // After one plain hit the progress is 0.25. The camera has also settled at an orthographic
        // size of 5.5.
        Assert.Equal(0.25f, progress);
        Assert.All(SlimeBallController.instance.GetComponentsInChildren<Rigidbody>(), node => Assert.True(node.velocity.y > 0));
        // The score before the second hit. The expected gain depends on the time since the first
        // hit.
        int before = GameManager.Score;
        Commands.Click("Shoot");
        Commands.Hit(2);
        // 32 frames since the last hit: 10 / 0.533 s.
        Assert.Equal(before + 18, GameManager.Score);
        // The Score label shows the score in "N0" format, with group separators.
        Assert.Equal(GameManager.Score.ToString("N0"), Text("Score"));
    }

    [Fact]
    public void LastHitExplodesTheWheelSavesTheNextLevelAndLoadsItStraightIntoPlay()
    {
        // Level 3 starts with five plain sides to hit: 1, 2, 3, 5 and then 6.
        Commands.Launch(new PlayerProgress { Level = 3 });
        Play();
        Shoot(1, 2, 3, 5);
        Commands.Click("Shoot");
        Commands.Hit(6);
        var sides = Commands.WheelSides();
        // The score before the level-up bonus is added.
        int scored = GameManager.Score;
        Commands.Execute("wait 0.12");
        // Within 0.12 s every side has left the wheel (its parent is null) and is moving, and the
        // shooting UI has been hidden.
        Assert.All(sides, s => Assert.True(s.parent == null && s.GetComponent<Rigidbody>().velocity != Vector3.zero));
        Assert.False(Showing("Shoot") || Showing("Ammo") || Showing("ShotStart"));
        Commands.Execute("wait 0.3");
        // The level-up bonus is four times the level finished: 4 × 3 = 12, the same rule as
        // GetScoreFromLevelUp(7) = 28.
        Assert.Equal(scored + 12, GameManager.Score);
        Assert.Equal(4, Saved.Level);
        Assert.Contains("Analytics: level up 4", _log.ToString());
        var wheelSound = FerrisWheelController.instance.GetComponent<AudioSource>();
        // Samples the wheel sound once per 0.016 s frame for 90 frames, about 1.44 s, so even a
        // short tick would be recorded.
        var ticking = Enumerable.Range(0, 90).Select(_ => { Commands.Execute("wait 0.016"); return wheelSound.isPlaying; }).ToList();
        Assert.DoesNotContain(true, ticking);
        Assert.Contains("Ad: interstitial shown", _log.ToString());
        // Level 4 loads straight into play: the lobby stays closed, the score carries over and a
        // shot is loaded.
        Assert.False(Lobby.instance.isShowing);
        Assert.Equal("Level 4", Text("LevelNotifier"));
        Assert.Equal((scored + 12).ToString("N0"), Text("Score"));
        Assert.NotNull(Loaded());
    }

    [Fact]
    public void BossLevelTintsAndAnnouncesThenBeatingItUnlocksTheBossAndDropsTheLevelSet()
    {
        // Level 5 is a boss level. The saved set holds difficulties 1 to 5.
        var set = Enumerable.Range(1, 5).Select(d => new LevelSave { Difficulty = d }).ToList();
        Commands.Launch(new PlayerProgress { Level = 5, SavedLevels = set });
        Commands.Execute("wait 1");
        // The background is the slime colour moved 75% of the way to white. For example, red (1,
        // 0, 0) gives (1, 0.75, 0.75).
        Assert.Equal(Color.Lerp(SlimeBallController.instance.GetSlimeColor(), Color.white, 0.75f), GameObject.Find("Background").GetComponent<SpriteRenderer>().color);
        Assert.True(Showing("BossNotice"));
        Assert.Equal("Boss Fight!", Text("LevelNotifier"));
        Commands.Execute("wait 2");
        // After two more seconds the notice is destroyed, not just hidden.
        Assert.DoesNotContain(EngineHost.LiveObjects, go => go.name == "BossNotice");
        Commands.Click("Play");
        Commands.Execute("wait 0.5");
        // On the boss level sides 0, 3, 6 and 9 are pre-coloured, so these six hits are all plain.
        Shoot(1, 2, 4, 5, 7, 8);
        Commands.Execute("wait 0.6");
        Assert.True(Showing("BossCelebration"));
        // Beating the boss at level 5 unlocks boss 10, clears the saved set and saves level 6.
        Assert.Equal(new[] { 10 }, Saved.UnlockedBosses);
        Assert.Null(Saved.SavedLevels);
        Assert.Equal(6, Saved.Level);
    }

    [Fact]
    public void LevelAboveTenDrawsAndSavesAFiveLevelSetThatTheNextLevelReuses()
    {
        // A fixed seed makes the drawn level set the same on every run.
        UnityEngine.Random.InitState(3);
        Commands.Launch(new PlayerProgress { Level = 11 });
        var set = Saved.SavedLevels.Select(l => (l.Difficulty, l.LevelIndex)).ToList();
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, set.Select(l => l.Difficulty));
        Assert.All(set, l => Assert.InRange(l.LevelIndex, 0, 2));
        // The set is stored inside the JSON saved under PlayerPrefs key "PlayerProgress".
        Assert.Contains("\"SavedLevels\":[{", PlayerPrefs.GetString("PlayerProgress"));
        // Slot 1 (difficulty 1, index k) uses slime (2 + k) % 10. For example, k = 2 gives "Slime
        // 4 ball".
        Assert.Equal($"Slime {(2 + set[0].LevelIndex) % 10} ball", SlimeBallController.instance.GetSlimeMaterial().name);
        Play();
        Shoot(1, 2, 3, 4);
        Commands.Execute("wait 2");
        Assert.Equal(12, Saved.Level);
        // Level 12 reuses the saved set unchanged and takes its second slot, with slime (4 + k) %
        // 10.
        Assert.Equal(set, Saved.SavedLevels.Select(l => (l.Difficulty, l.LevelIndex)));
        Assert.Equal($"Slime {(4 + set[1].LevelIndex) % 10} ball", SlimeBallController.instance.GetSlimeMaterial().name);
        // Levels 12 to 15 hit plain sides only; the wheel pre-colours 3, then 4 of its 12 sides.
        Shoot(1, 2, 3, 5, 6);
        foreach (var plain in new[] { new[] { 1, 2, 4, 5, 7, 8 }, new[] { 1, 2, 4, 5, 7, 8, 10 }, new[] { 1, 2, 4, 5, 7, 8, 10, 11 } })
        {
            // Each two-second wait lets the next level load straight into play before its plain
            // sides are shot.
            Commands.Execute("wait 2");
            Shoot(plain);
        }
        Commands.Execute("wait 0.5");
        // Finishing level 15, the fifth slot, unlocks boss 12 + k for that slot's index, and the
        // set is cleared.
        Assert.Equal(new[] { 12 + set[4].LevelIndex }, Saved.UnlockedBosses);
        Assert.Null(Saved.SavedLevels);
        Commands.Execute("wait 3");
        // After three seconds level 16 has loaded and a new set of five has been drawn and saved.
        Assert.Equal(16, Saved.Level);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Saved.SavedLevels.Select(l => l.Difficulty));
        Assert.Equal("Level 16", Text("LevelNotifier"));
    }

    [Fact]
    public void MissTurnsTheSideRedAndOffersToContinueWithACountdownAndFallsBackALevelBlock()
    {
        Commands.Launch(new PlayerProgress { Level = 7 });
        Play();
        Shoot(1);
        Commands.Click("Shoot");
        Commands.Hit(0);
        Assert.True(Side(0).IsBad);
        Assert.True(Shakeable.instance.shouldShake);
        // Matching the line ending makes sure the logged count is exactly 1 and not, for example,
        // 10.
        Assert.Contains("Vibrate 1" + Environment.NewLine, _log.ToString());
        // The continue screen appears only after a delay: it is hidden right after the miss and
        // showing 0.4 s later.
        Assert.False(Showing("ContinueScreen"));
        Commands.Execute("wait 0.4");
        Assert.True(Showing("ContinueScreen"));
        Assert.False(Showing("GameOverScreen"));
        Assert.Equal(GameManager.Score.ToString("N0"), Text("ContinueScore"));
        // The saved level has already dropped from 7 to 6 while the continue screen is open.
        Assert.Equal(6, Saved.Level);
        Commands.Execute("wait 2");
        // A precision of 1 rounds to one decimal place, so the countdown fill is about half after
        // two seconds.
        Assert.Equal(0.5f, GameObject.Find("FillFront").GetComponent<Image>().fillAmount, 1);
    }

    [Fact]
    public void ContinueWithAnAdGivesOneMoreShotAndClearsRedSidesButASecondMissEndsTheGame()
    {
        Commands.Launch();
        Play();
        // The fourth shot hits side 0, which is pre-coloured on level 1. All four units are used,
        // so no shot is loaded.
        Shoot(1, 2, 3, 0);
        Commands.Execute("wait 0.2");
        Assert.Null(Loaded());
        Assert.Null(Commands.Click("WatchAd"));
        Commands.Execute("wait 0.2");
        Assert.Contains("Ad: rewarded video shown", _log.ToString());
        Assert.False(Showing("ContinueScreen"));
        // The rewarded ad clears the red side back to plain and gives exactly one more unit.
        Assert.False(Side(0).IsBad || Side(0).IsColored);
        Assert.Equal("o", Ammo());
        Assert.NotNull(Loaded());
        // Side 4 is also pre-coloured on level 1. After one continue, this second miss goes
        // straight to game over with no interstitial.
        Shoot(4);
        Commands.Execute("wait 0.2");
        Assert.False(Showing("ContinueScreen"));
        Assert.True(Showing("GameOverScreen"));
        Assert.DoesNotContain("interstitial", _log.ToString());
    }

    [Fact]
    public void SkipShowsScoreAndHighScoreWithAnInterstitialAndTheNextRunStartsFromZero()
    {
        // The saved high score of 999 is shown on the game over screen, unchanged by this run's
        // lower score.
        Commands.Launch(new PlayerProgress { HighScore = 999 });
        Play();
        Shoot(1, 0);
        Commands.Execute("wait 0.2");
        int score = GameManager.Score;
        Assert.True(score > 0);
        Assert.Null(Commands.Click("Skip"));
        Assert.True(Showing("GameOverScreen"));
        Assert.Equal(score.ToString("N0"), Text("FinalScore"));
        Assert.Equal("999", Text("HighScore"));
        Assert.Contains("Ad: interstitial shown", _log.ToString());
        Assert.Null(Commands.Click("PlayAgain"));
        Commands.Execute("wait 0.2");
        Assert.Equal(0, GameManager.Score);
        Assert.Equal("0", Text("Score"));
    }
}
