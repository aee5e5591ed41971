/*
 * Drives the game only through Commands (Launch, Click, Tap, Key, Pause, Send, Hit and "wait"
 * steps) and checks what each screen, input and script shows afterwards. Each test starts from its
 * own Launch, sometimes with chosen PlayerProgress. The helpers PlayAndMiss and OpenCollection
 * bring a fresh launch to a known state before the assertions begin. A few tests use reflection to
 * read private fields such as the wheel's tick rate, or to replace fields such as the sides
 * container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The screens and lobby around a run, input, the wheel and the small scripts, each driven as the
/// example's commands drive it.</summary>
public class MenuInputAndScriptTests
{
    /// <summary>
    /// Returns the adapter itself rather than its text, so tests can check the label's colour as
    /// well as its words.
    /// </summary>
    static TextAdapter Text(string name) => GameObject.Find(name).GetComponent<TextAdapter>();

    /// <summary>Play, then the first shot strikes side 0, pre-coloured on every level: a miss.</summary>
    static void PlayAndMiss()
    {
        Commands.Click("Play");
        Commands.Execute("wait 0.5");
        Commands.Click("Shoot");
        Commands.Hit(0);
        // Waiting 0.5 s goes past the delay before the continue screen appears, so callers can
        // click Skip at once.
        Commands.Execute("wait 0.5");
    }

    [Fact]
    public void PlayAgainReloadsBehindTheLobbyAndBackToLobbyLoadsSceneZero()
    {
        Commands.Launch();
        PlayAndMiss();
        Commands.Click("Skip");
        // Kept so the test can show that PlayAgain builds a new GameManager rather than reusing
        // the old one.
        var oldGame = Object.FindObjectOfType<GameManager>();
        Assert.Null(Commands.Click("PlayAgain"));
        Assert.Equal(2, EngineHost.SceneIndex);
        Assert.NotSame(oldGame, Object.FindObjectOfType<GameManager>());
        Assert.True(Lobby.instance.isShowing);
        Assert.NotNull(GameObject.Find("LobbyPanel"));
        Assert.Null(GameObject.Find("GameOverScreen"));
        PlayAndMiss();
        Commands.Click("Skip");
        // BackToLobby leaves the game scene for scene 0, where the slime scroller lives.
        Assert.Null(Commands.Click("BackToLobby"));
        Assert.Equal(0, EngineHost.SceneIndex);
        Assert.NotNull(Object.FindObjectOfType<SlimesScroller>());
    }

    static void OpenCollection(PlayerProgress progress)
    {
        Commands.Launch(progress);
        Commands.Click("Play");
        // Loading sub-scene 0 after Play opens the boss collection.
        SharedUi.instance.LoadSubScene(0);
        Commands.Execute("wait 0.1");
    }

    [Fact]
    public void BossCollectionShowsUnlockedBossesAndLoadsTheChosenSlime()
    {
        // The unlocked bosses are given out of order, but the items still come out as indices 10
        // to 19.
        OpenCollection(new PlayerProgress { UnlockedBosses = new List<int> { 15, 12 } });
        var items = Object.FindObjectsOfType<SlimeScollItem>();
        Assert.Equal(Enumerable.Range(10, 10), items.Select(i => i.BossIndex));
        Assert.Equal(new[] { 12, 15 }, items.Where(i => i.GetComponent<Button>().interactable).Select(i => i.BossIndex));
        Assert.All(items, i =>
        {
            bool locked = !i.GetComponent<Button>().interactable;
            // A locked item shows its child 1 and greys out the image on child 0. Unlocked items
            // do neither.
            Assert.Equal(locked, i.transform.GetChild(1).gameObject.activeSelf);
            Assert.Equal(locked, i.transform.GetChild(0).GetComponent<Image>().color == Color.gray);
        });
        Assert.Null(GameObject.Find("NoSlimes"));
        // The ball already wears boss 12's slime before any choice is made.
        Assert.Equal("Slime 12 ball", SlimeBallController.instance.GetSlimeMaterial().name);
        items.First(i => i.BossIndex == 15).GetComponent<Button>().onClick.Invoke();
        Commands.Execute("wait 0.1");
        var slime = SlimeBallController.instance;
        // A collision with the kill zone replaces the ball with a new single instance that wears
        // the chosen slime, 15.
        Commands.Send("KillZone", "OnCollisionEnter");
        Assert.NotSame(slime, SlimeBallController.instance);
        Assert.Single(Object.FindObjectsOfType<SlimeBallController>());
        Assert.Equal("Slime 15 ball", SlimeBallController.instance.GetSlimeMaterial().name);
        SlimeBallController.instance.SetSlimeMaterial(19);
        var lastColor = SlimeBallController.instance.GetSlimeColor();
        SlimeBallController.instance.SetSlimeMaterial(25); // past the 20 setups: the last one
        // Material 25 gives the same colour as 19, the last of the 20 setups.
        Assert.Equal(lastColor, SlimeBallController.instance.GetSlimeColor());
        Assert.Null(Commands.Click("Play"));
        Assert.Equal(2, EngineHost.SceneIndex);
        // Progress with no unlocked bosses shows the NoSlimes placeholder.
        OpenCollection(new PlayerProgress());
        Assert.NotNull(GameObject.Find("NoSlimes"));
    }

    [Fact]
    public void ResumeStopsGameTimeCountsDownThenEasesTimeBack()
    {
        Commands.Launch();
        Commands.Click("Play");
        Commands.Pause(true);
        Commands.Pause(false);
        // Resuming stops game time and starts a countdown at "3".
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("3", Text("Countdown").text);
        var gameTime = Time.time;
        Commands.Execute("wait 1");
        Assert.Equal("2", Text("Countdown").text);
        Commands.Execute("wait 1");
        Assert.Equal("1", Text("Countdown").text);
        // Time.time has not moved after two seconds of waiting, so the countdown runs while game
        // time stays frozen.
        Assert.Equal(gameTime, Time.time);
        Commands.Execute("wait 1.5");
        Assert.Null(GameObject.Find("Countdown"));
        // Once the countdown is gone, the time scale is partway up between 0.1 and 0.9. One second
        // later it is back at 1.
        Assert.InRange(Time.timeScale, 0.1f, 0.9f);
        Commands.Execute("wait 1");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void LobbySoundButtonTogglesAndSavesAndRateUsOpensTheAddress()
    {
        Commands.Launch();
        var output = new StringWriter();
        var console = Console.Out;
        // This class has no console capture of its own, so the test redirects output here. The
        // finally block restores it even if an assertion fails.
        Console.SetOut(output);
        try
        {
            Commands.Click("Sound");
            Assert.Equal(0, AudioListener.volume);
            // Each toggle sets the listener volume, saves the same value under "SoundSettings" and
            // swaps the button sprite.
            Assert.Equal(0, PlayerPrefs.GetInt("SoundSettings"));
            Assert.Equal("Sound off", GameObject.Find("Sound").GetComponent<Image>().sprite.name);
            Commands.Click("Sound");
            Assert.Equal(1, AudioListener.volume);
            Assert.Equal(1, PlayerPrefs.GetInt("SoundSettings"));
            Assert.Equal("Sound on", GameObject.Find("Sound").GetComponent<Image>().sprite.name);
            Commands.Click("RateUs");
        }
        finally { Console.SetOut(console); }
        // Checked only after the console is restored, because the line is written when RateUs is
        // clicked.
        Assert.Contains("Opening URL " + Scenes.RateUsAddress, output.ToString());
    }

    [Fact]
    public void DebugPanelTogglesAdsAndReloadsAtTheNextOrPreviousLevel()
    {
        Commands.Launch();
        Commands.Click("DebugToggle");
        Assert.Equal("Ads On", Text("AdsText").text);
        Commands.Click("Ads");
        Assert.Equal("Ads Off", Text("AdsText").text);
        // Turning ads off sets the ad manager's Deliver flag to false.
        Assert.False(IronSourceManager.instance.Deliver);
        Commands.Click("LevelUp");
        Commands.Execute("wait 0.1");
        Assert.Equal(2, PlayerProgression.LoadPlayerProgress().Level);
        // LevelUp saves level 2 and reloads straight into play, with the debug menu closed.
        Assert.False(Lobby.instance.isShowing);
        Assert.Equal("Level 2", Text("LevelNotifier").text);
        Assert.Null(GameObject.Find("DebugMenu"));
        Commands.Click("DebugToggle");
        // The ads setting survives the reload.
        Assert.Equal("Ads Off", Text("AdsText").text);
        Commands.Click("LevelDown");
        Commands.Execute("wait 0.1");
        Assert.Equal("Level 1", Text("LevelNotifier").text);
        Commands.Click("DebugToggle");
        // A second toggle closes the debug panel again.
        Commands.Click("DebugToggle");
        Assert.Null(GameObject.Find("DebugMenu"));
    }

    /// <summary>
    /// A positive x-y dot product means the velocity has a part pointing away from the tap; z is
    /// ignored. For example, offset (1, 0) with velocity (2, 5) gives 2 &gt; 0.
    /// </summary>
    static bool Away(Vector3 velocity, Vector3 offset) => velocity.x * offset.x + velocity.y * offset.y > 0;

    [Fact]
    public void TapAboveTheBottomFifthPushesNodesAwayOverAFifthOfASecond()
    {
        Commands.Launch();
        var nodes = SlimeBallController.instance.GetComponentsInChildren<Rigidbody>();
        var sound = GameObject.Find("Dragger").GetComponent<AudioSource>();
        Commands.Tap(540, 300);
        Commands.Execute("wait 0.3");
        // A tap at y = 300 is inside the bottom fifth of the screen, so it moves no node and plays
        // no sound.
        Assert.All(nodes, n => Assert.Equal(Vector3.zero, n.velocity));
        Assert.False(sound.isPlaying);
        // The tap's world point, taken at z = 0, is the centre the nodes should be pushed away
        // from.
        var tap = Camera.main.ScreenToWorldPoint(new Vector3(540, 1500, 0));
        Commands.Tap(540, 1500);
        Assert.True(sound.isPlaying);
        Commands.Execute("wait 0.05");
        var early = nodes[0].velocity;
        Commands.Execute("wait 0.2");
        Assert.All(nodes, n => Assert.True(Away(n.velocity, n.transform.position - tap)));
        // The push keeps growing between 0.05 s and 0.25 s after the tap. By then it has stopped,
        // and the velocity stays the same afterwards.
        Assert.True(nodes[0].velocity.magnitude > early.magnitude);
        var final = nodes[0].velocity;
        Commands.Execute("wait 0.2");
        Assert.Equal(final, nodes[0].velocity);
    }

    [Fact]
    public void KeySShakesTheViewAndNumberKeysSwitchTheBallMaterial()
    {
        Commands.Launch();
        Assert.Equal(Vector3.zero, Shakeable.instance.outputMovement);
        Commands.Key("S");
        Commands.Execute("wait 0.05");
        Assert.NotEqual(Vector3.zero, Shakeable.instance.outputMovement);
        Assert.Equal("Slime 0 ball", SlimeBallController.instance.GetSlimeMaterial().name);
        Commands.Key("3");
        // Number key n selects material n − 1: "3" gives Slime 2 and "5" gives Slime 4.
        Assert.Equal("Slime 2 ball", SlimeBallController.instance.GetSlimeMaterial().name);
        Commands.Key("5");
        Assert.Equal("Slime 4 ball", SlimeBallController.instance.GetSlimeMaterial().name);
        Commands.Click("Play");
        Commands.Execute("wait 0.5");
        Commands.Key("S");
        Commands.Click("Shoot");
        Commands.Hit(1); // the hit's bounce ends the shake
        Commands.Execute("wait 1.5");
        Assert.False(Shakeable.instance.shouldShake);
        // After the shake ends, the shaken transform is back at the origin.
        Assert.Equal(Vector3.zero, Shakeable.instance.transform.position);
    }

    /// <summary>
    /// The speed is signed, so the tests compare its absolute value when the direction may be
    /// either way.
    /// </summary>
    static float Speed => FerrisWheelController.instance.GetSpeed();

    /// <summary>
    /// Reads the private _tickRate field of the scene's WheelSoundPlayer. A faster wheel gives a
    /// smaller value.
    /// </summary>
    static float TickRate() => (float)typeof(WheelSoundPlayer).GetField("_tickRate", BindingFlags.Instance | BindingFlags.NonPublic)
        .GetValue(Object.FindObjectOfType<WheelSoundPlayer>());

    [Fact]
    public void WheelStepsOrFollowsItsCurveTicksFasterAndRebuildsOnRequest()
    {
        UnityEngine.Random.InitState(3);
        Commands.Launch(); // level 1: speeds 0.4, 0.75, 0.5, a change every 2.5 s eased over 1 s
        Commands.Execute("wait 1.5");
        var first = Speed;
        // At 1.5 s the wheel turns at the first speed, 0.4.
        Assert.Equal(0.4f, Mathf.Abs(first), 3);
        var slowTicks = TickRate();
        Commands.Execute("wait 1.5");
        // At 3 s the change that started at 2.5 s is half done, so the speed lies between 0.4 and
        // 0.75.
        Assert.InRange(Mathf.Abs(Speed), 0.41f, 0.74f);
        Commands.Execute("wait 1");
        // At 4 s the change has finished, so the speed is 0.75 in the same direction as before.
        Assert.Equal(0.75f * Math.Sign(first), Speed, 3);
        Assert.True(TickRate() < slowTicks);
        var sides = Commands.WheelSides();
        Commands.Send("Wheel", "SetNumberOfPins", "8");
        Commands.Execute("wait 0.5");
        // With 8 pins the rebuilt sides are coloured at positions 0, 2 and 5.
        Assert.Equal(new[] { true, false, true, false, false, true, false, false },
            Commands.WheelSides().Select(s => s.GetComponent<BarrelSideColor>().IsColored));
        Commands.Send("Wheel", "SetSideLength", "0.5");
        Assert.Equal(8, Commands.WheelSides().Length);
        // Changing the side length rebuilds the sides as new objects, none of them reused from
        // before.
        Assert.DoesNotContain(sides, s => s == Commands.WheelSides()[0]);
        // Replaces the private sides container with a new, empty "Sides" transform.
        typeof(FerrisWheelController).GetField("_sidesContainer", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(FerrisWheelController.instance, new GameObject("Sides").transform);
        Commands.Send("Wheel", "SetNumberOfPins", "6"); // cleared from the pins container; the new pins take the set length
        Assert.Equal(6, Commands.WheelSides().Length);
        Assert.All(Commands.WheelSides(), s => Assert.Equal(0.5f, s.localScale.x));
        Commands.Launch(new PlayerProgress { Level = 2 }); // a curve 0.3 -> 0.9 -> 0.3 over 2.5 s
        Commands.Execute("wait 1.55");
        // On level 2 the speed at 1.55 s is near the 0.9 peak, and by 2.8 s it is back near 0.3.
        Assert.InRange(Mathf.Abs(Speed), 0.85f, 0.9f);
        Commands.Execute("wait 1.25");
        Assert.InRange(Mathf.Abs(Speed), 0.3f, 0.35f);
    }

    [Fact]
    public void SmallScriptsSetUpTheSceneAndAnswerTheirMessages()
    {
        Commands.Launch();
        var stage = GameObject.Find("Stage").transform;
        Assert.True(stage.localScale.x < 1);
        Commands.Execute("wait 0.5");
        // The stage grows from below full size to exactly one within half a second.
        Assert.Equal(Vector3.one, stage.localScale);
        var slimeColor = SlimeBallController.instance.GetSlimeColor();
        // The score text and the explosion particles take the slime's colour.
        Assert.Equal(slimeColor, Text("Score").color);
        Assert.Equal(slimeColor, GameObject.Find("ExplosionParticles").GetComponent<ParticleSystem>().main.startColor);
        Assert.Contains(GameObject.Find("Decoration").GetComponent<SpriteRenderer>().sprite.name, new[] { "Cloud", "Star", "Moon" });
        Assert.Equal(new Vector3(0, 8, 0), GameObject.Find("TopEdge").transform.position);
        Assert.Equal(-0.8f, GameObject.Find("Shadow").transform.position.y, 3);
        // The message names the first ten children "Level 1" to "Level 10" in order.
        Commands.Send("PredefinedLevels", "NameChildLevels");
        var levels = GameObject.Find("PredefinedLevels").transform;
        Assert.Equal(Enumerable.Range(1, 10).Select(i => "Level " + i), Enumerable.Range(0, 10).Select(i => levels.GetChild(i).name));
        Commands.Send("Sounds", "PlayJumpSound");
        Commands.Send("Sounds", "PlayLevelUpSound", "3");
        Assert.True(GameObject.Find("Jump").GetComponent<AudioSource>().isPlaying);
        Assert.True(GameObject.Find("LevelUp").GetComponent<AudioSource>().isPlaying);
        // Only the two sounds that were sent play; the Land sound stays silent.
        Assert.False(GameObject.Find("Land").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void SmallScriptsAnimateFeedbackAndClearItAway()
    {
        Commands.Launch();
        var popup = Object.FindObjectOfType<InstantScoreDisplay>();
        var popupStart = popup.transform.position;
        popup.Show("+7");
        // Landing moves the camera on y only; its x stays at zero.
        CameraYShake.instance.OnLanded(1);
        Commands.Execute("wait 0.1");
        Assert.NotEqual(0f, Camera.main.transform.position.y);
        Assert.Equal(0f, Camera.main.transform.position.x);
        Commands.Hit(0, "LooseBall");
        // A hit on the loose ball sends it downward fast and turns off its collider.
        Assert.True(GameObject.Find("LooseBall").GetComponent<Rigidbody>().velocity.y < -50);
        Assert.False(GameObject.Find("LooseBall").GetComponent<Collider>().enabled);
        Commands.Execute("wait 0.9");
        Assert.Equal("+7", Text("PopupText").text);
        Assert.Equal(0f, Text("PopupText").color.a, 2);
        // After one second the popup has faded to alpha 0 and risen between 1.3 and 2.7 units.
        Assert.InRange(popup.transform.position.y - popupStart.y, 1.3f, 2.7f);
        Assert.Equal(1f, Text("LevelNotifier").color.a, 2);
        Commands.Click("Play");
        Commands.Execute("wait 0.1");
        Commands.Click("Shoot");
        Commands.Hit(1);
        Assert.True(GameObject.Find("Score").transform.localScale.x > 1);
        // The success shot uses the ball's current material, Slime 0.
        Assert.Equal("Slime 0 ball", Object.FindObjectOfType<SuccessShot>().GetComponent<MeshRenderer>().material.name);
        Commands.Execute("wait 1.5");
        Assert.Null(Object.FindObjectOfType<SuccessShot>());
        // Unity's == treats a destroyed object as null, so this catches the destroyed popup where
        // Assert.Null would not.
        Assert.True(popup == null);
        // The level notice, fully visible before Play, has faded out.
        Assert.Equal(0f, Text("LevelNotifier").color.a, 2);
    }
}
