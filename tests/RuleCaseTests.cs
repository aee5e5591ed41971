/*
 * Checks one rule of the game's flow per test, putting related cases side by side: how far a miss
 * drops the level, which saved slot a level above ten uses, the level indicator, what happens with
 * no ad, when ammo appears, which objects shots ignore, and when the debug panel appears. Each
 * case launches with chosen progress and then drives the game through Commands.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Game.Scripts.Gameplay;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules the game's flow rests on, related cases together.</summary>
public class RuleCaseTests
{
    static TextAdapter Text(string name) => GameObject.Find(name).GetComponent<TextAdapter>();

    /// <summary>
    /// Leaves one shot in flight, so the caller decides which side it hits.
    /// </summary>
    static void PlayAndShoot()
    {
        Commands.Click("Play");
        Commands.Execute("wait 0.5");
        Commands.Click("Shoot");
    }

    static int SavedLevelAfterMiss(int level)
    {
        Commands.Launch(new PlayerProgress { Level = level });
        PlayAndShoot();
        Commands.Hit(0);
        // The wait goes past the continue delay, so the miss has been saved before progress is
        // read back.
        Commands.Execute("wait 0.5");
        return PlayerProgression.LoadPlayerProgress().Level;
    }

    [Fact]
    public void MissDropsTheSavedLevelToTheFirstOfItsBlockAtEitherEndOfTheBlock()
    {
        // Level 7 -> 6 is the miss test's own path (GameRunTests); these are the block's ends.
        Assert.Equal(6, SavedLevelAfterMiss(10));
        // Level 1 is already the first level of its block, so a miss leaves it at 1.
        Assert.Equal(1, SavedLevelAfterMiss(1));
    }

    static (string, int) LevelPlayed(int level, List<LevelSave> set)
    {
        Commands.Launch(new PlayerProgress { Level = level, SavedLevels = set });
        // Reads the slime and the ammo right after launch, before any play.
        return (SlimeBallController.instance.GetSlimeMaterial().name, LevelManager.instance.GetAmmo());
    }

    [Fact]
    public void LevelsAboveTenTakeTheirSlotOfTheSavedSet()
    {
        var set = new[] { (1, 0), (2, 1), (3, 2), (4, 0), (5, 1) }
            .Select(s => new LevelSave { Difficulty = s.Item1, LevelIndex = s.Item2 }).ToList();
        // The random level (difficulty d, index k) has slime (2d + k) % 10 (group 5: 12 + k) and 3 + d shots.
        Assert.Equal(("Slime 2 ball", 4), LevelPlayed(11, set));
        // Level 15 uses the fifth slot, (5, 1): slime 12 + 1 = 13, and 3 + 5 = 8 shots.
        Assert.Equal(("Slime 13 ball", 8), LevelPlayed(15, set));
        // Playing from the set leaves the saved indices unchanged.
        Assert.Equal(new[] { 0, 1, 2, 0, 1 }, PlayerProgression.LoadPlayerProgress().SavedLevels.Select(s => s.LevelIndex));
    }

    static IEnumerable<bool> LitBars() =>
        Enumerable.Range(1, 5).Select(i => GameObject.Find("Bar " + i).GetComponent<Image>().color == new Color(0.3f, 0.9f, 0.3f));

    [Fact]
    public void LevelIndicatorLightsTheBlockSoFarAndNamesTheBlock()
    {
        Commands.Launch(new PlayerProgress { Level = 7 });
        // Level 7 is the second level of the 6 to 10 block, so two bars are lit and the block is
        // named "Level 2".
        Assert.Equal(new[] { true, true, false, false, false }, LitBars());
        Assert.Equal("Level 2", Text("LevelText").text);
        Assert.Equal("Level 7", Text("LevelNotifier").text);
        Commands.Launch(new PlayerProgress { Level = 10 });
        Assert.All(LitBars(), Assert.True);
        Assert.Equal("Level 2", Text("LevelText").text);
        Assert.Equal("Boss Fight!", Text("LevelNotifier").text);
    }

    [Fact]
    public void WithoutAnAdAvailableAMissGoesStraightToGameOver()
    {
        Commands.Launch();
        // Switched off after launch but before the miss.
        IronSourceManager.instance.Deliver = false;
        PlayAndShoot();
        Commands.Hit(0);
        Commands.Execute("wait 0.5");
        Assert.Null(GameObject.Find("ContinueScreen"));
        Assert.NotNull(GameObject.Find("GameOverScreen"));
    }

    /// <summary>
    /// Counts every unit under Ammo, used or not.
    /// </summary>
    static int AmmoUnits() => GameObject.Find("Ammo").transform.childCount;

    [Fact]
    public void AmmoUnitsWaitForTheLobbyUnlessTheLevelLoadsStraightIntoPlay()
    {
        Commands.Launch();
        Commands.Execute("wait 1");
        Assert.Equal(0, AmmoUnits());
        Commands.Click("Play");
        Commands.Execute("wait 0.5");
        Assert.Equal(4, AmmoUnits());
        Commands.Click("DebugToggle");
        Commands.Click("LevelUp");
        Commands.Execute("wait 0.5");
        // LevelUp loads level 2 straight into play, so its five units appear without the lobby.
        Assert.Equal(5, AmmoUnits());
    }

    [Fact]
    public void ShotsIgnoreObjectsNotTaggedBlock()
    {
        Commands.Launch();
        PlayAndShoot();
        var coloured = Commands.WheelSides()[0];
        coloured.gameObject.tag = "Untagged";
        // Hits on an untagged side and on the loose ball return null but change nothing: no red
        // side, no continue screen, no score and no push.
        Assert.Null(Commands.Hit(0));
        Assert.Null(Commands.Hit(0, "LooseBall"));
        Commands.Execute("wait 0.5");
        Assert.False(coloured.GetComponent<BarrelSideColor>().IsBad);
        Assert.Null(GameObject.Find("ContinueScreen"));
        Assert.Equal("0", Text("Score").text);
        Assert.Equal(Vector3.zero, GameObject.Find("LooseBall").GetComponent<Rigidbody>().velocity);
        Assert.True(GameObject.Find("LooseBall").GetComponent<Collider>().enabled);
        Assert.Null(Commands.Hit(1)); // the shot is still live and scores on a Block side
        Assert.True(Commands.WheelSides()[1].GetComponent<BarrelSideColor>().IsColored);
    }

    [Fact]
    public void DebugPanelGoesWithDebugModeOffAndItsAdsButtonWithoutAnAdManager()
    {
        Commands.Launch();
        // The private _debugMode field on the configuration decides whether the debug panel is
        // built when the scene reloads.
        var debugMode = typeof(GameConfiguration).GetField("_debugMode", BindingFlags.Instance | BindingFlags.NonPublic);
        debugMode.SetValue(GameConfiguration.instance, false);
        SharedUi.instance.ReloadGameScene(false);
        Commands.Execute("wait 0.1");
        Assert.Null(Object.FindObjectOfType<DebugPanel>());
        Assert.Null(GameObject.Find("DebugToggle"));
        debugMode.SetValue(GameConfiguration.instance, true);
        // Destroys only the ad manager component. The reload then builds the debug panel without
        // its Ads button.
        Object.Destroy(IronSourceManager.instance);
        SharedUi.instance.ReloadGameScene(false);
        Commands.Execute("wait 0.1");
        Assert.Null(Commands.Click("DebugToggle"));
        Assert.Null(GameObject.Find("Ads"));
        Assert.NotNull(GameObject.Find("LevelUp"));
    }
}
