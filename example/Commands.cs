// The player's input as typed commands, each acted on in the frame it runs, and what the player
// would see. Each frame is 1/60 s.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Turns typed command lines into player actions on the hosted game and reports what is visible as
/// text. Launch must run first: it resets the host, stores the starting progress, registers the
/// lobby and game builders and runs two frames. Execute splits a line into words and dispatches on
/// the first one. Click, Hit, Send and Pause pass their action to one EngineHost.Frame call, Tap
/// and Key set input before running one frame, and Show only reads. Hit and Show both get the
/// wheel's sides through WheelSides, which reads a private field by reflection.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Passed as the step to every Frame and Run call, so time always advances in steps of about
    /// 0.0167 s.
    /// </summary>
    public const float FrameLength = 1 / 60f;
    /// <summary>
    /// Show lists an object under "screens" only if its name is in this list and it is active in
    /// the hierarchy.
    /// </summary>
    static readonly string[] ScreenNames = { "LobbyPanel", "ContinueScreen", "GameOverScreen", "DebugMenu", "BossNotice", "BossCelebration", "NoSlimes" };

    /// <summary>A fresh start from the given progress; the start-up scene loads the game scene, which then starts.</summary>
    public static void Launch(PlayerProgress progress = null)
    {
        // Reset comes first so that the saves, registrations and start-up build below begin from
        // the host's reset state.
        EngineHost.Reset();
        // The run's score is static on GameManager, so it has to be zeroed here rather than with a
        // scene.
        GameManager.Score = 0;
        // Saving writes the PlayerPrefs key and replaces PlayerProgression's cached object, so
        // later loads return this progress; with no argument it is a default of level 1 and no
        // bosses.
        PlayerProgression.SavePlayerProgress(progress ?? new PlayerProgress());
        // Builders are keyed by scene index (lobby 0, game 2), so the host can build whichever
        // scene the game asks to load.
        EngineHost.RegisterScene(Scenes.LobbyScene, Scenes.BuildLobby);
        EngineHost.RegisterScene(Scenes.GameScene, Scenes.BuildGame);
        EngineHost.BuildScene(Scenes.BuildStartup);
        // Two frames rather than one, so the load requested during the first frame is carried out
        // before Execute sees any input.
        EngineHost.Frame(FrameLength);
        EngineHost.Frame(FrameLength);
    }

    /// <summary>Runs one command line; returns what it has to say, if anything.</summary>
    public static string Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless; "click  Play 1" gives the
        // words click, Play and 1.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing, and since it returns null, Program prints nothing for it.
        if (words.Length == 0) return null;
        // A missing argument comes back as null rather than as an error; for hit, a null name
        // selects the shot in flight.
        string Arg(int i) => i < words.Length ? words[i] : null;
        // The invariant culture makes "0.5" read as one half whatever the machine's locale is.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            // For example, "wait 1" runs the engine for one second, which is about 60 frames.
            case "wait": EngineHost.Run(Number(1), FrameLength); return null;
            // The optional third word picks among buttons that share a name, counting from 0.
            case "click": return Click(Arg(1), words.Length > 2 ? int.Parse(words[2]) : 0);
            case "tap": return Tap(Number(1), Number(2));
            case "key": return Key(Arg(1));
            case "hit": return Hit(int.Parse(Arg(1)), Arg(2));
            case "send": return Send(Arg(1), Arg(2), Arg(3));
            case "pause": return Pause(true);
            case "resume": return Pause(false);
            case "show": return Show();
            // Any unknown first word returns this usage line and takes no action.
            default: return "commands: wait S, click NAME [N], tap X Y, key K, hit N [NAME], send NAME METHOD [ARG], pause, resume, show";
        }
    }

    /// <summary>Clicks the active, interactable button of that name (the nth, where several share it).</summary>
    public static string Click(string name, int nth = 0)
    {
        // Name, active and interactable are all filtered before Skip, so nth counts only buttons
        // clickable now; with three "Play" buttons where the first is inactive, nth 0 picks the
        // second.
        var button = EngineHost.LiveObjects.Select(go => go.GetComponent<Button>())
            .Where(b => b != null && b.name == name && b.gameObject.activeInHierarchy && b.interactable).Skip(nth).FirstOrDefault();
        if (button == null) return "no active button " + name;
        // The click's listeners are handed to Frame, so they run within a single frame.
        EngineHost.Frame(FrameLength, button.onClick.Invoke);
        return null;
    }

    /// <summary>
    /// Sets a mouse press at screen point (x, y), then runs one frame in which scripts can read it.
    /// </summary>
    public static string Tap(float x, float y)
    {
        EngineHost.PressMouse(new Vector3(x, y, 0));
        EngineHost.Frame(FrameLength);
        return null;
    }

    public static string Key(string key)
    {
        // A lone digit becomes its Alpha name; without this, "1" would parse as the enum's numeric
        // value 1 instead of KeyCode.Alpha1.
        if (key != null && key.Length == 1 && char.IsDigit(key[0])) key = "Alpha" + key;
        // Parsing ignores case, so "escape" gives KeyCode.Escape; an unknown name returns a
        // message and no frame runs.
        if (!Enum.TryParse(key, true, out KeyCode code)) return "no key " + key;
        EngineHost.PressKey(code);
        EngineHost.Frame(FrameLength);
        return null;
    }

    /// <summary>The shot in flight (or the object named) strikes wheel side N: both get OnCollisionEnter.</summary>
    public static string Hit(int side, string name = null)
    {
        // With no name, the first SlimeShotController whose rigidbody is not kinematic and whose
        // collider is enabled is taken; when several shots fly, the order FindObjectsOfType
        // returns them in decides which.
        var ball = name != null ? GameObject.Find(name)
            : Object.FindObjectsOfType<SlimeShotController>().Where(s => !s.Rigidbody.isKinematic && s.GetComponent<Collider>().enabled)
                .Select(s => s.gameObject).FirstOrDefault();
        if (ball == null) return name == null ? "no shot in flight" : "no object " + name;
        var sides = WheelSides();
        // A null entry in the side array counts as no side; Show prints such an entry as "gone".
        if (side < 0 || side >= sides.Length || sides[side] == null) return "no wheel side " + side;
        Collider sideCollider = sides[side].GetComponent<Collider>(), ballCollider = ball.GetComponent<Collider>();
        if (!sideCollider.enabled || !ballCollider.enabled) return "no collision";
        // The contact point is the side's own position, read before the frame runs.
        var point = sides[side].position;
        // Each object gets a Collision that names the other's collider, the ball first and then
        // the side, both in the same frame.
        EngineHost.Frame(FrameLength, () =>
        {
            ball.SendMessage("OnCollisionEnter", new Collision(sideCollider, point));
            sides[side].gameObject.SendMessage("OnCollisionEnter", new Collision(ballCollider, point));
        });
        return null;
    }

    /// <summary>
    /// Sends the method by name to the named object within one frame; arg is null when the line has
    /// no fourth word.
    /// </summary>
    public static string Send(string name, string method, string arg = null)
    {
        var target = GameObject.Find(name);
        if (target == null) return "no object " + name;
        EngineHost.Frame(FrameLength, () => target.SendMessage(method, arg));
        return null;
    }

    /// <summary>
    /// Sends true for pause and false for resume through OnApplicationPause, the message Unity
    /// scripts receive when the app is paused or resumed.
    /// </summary>
    public static string Pause(bool paused)
    {
        EngineHost.Frame(FrameLength, () => EngineHost.Broadcast("OnApplicationPause", paused));
        return null;
    }

    /// <summary>
    /// With no wheel instance, or a null _sideTransforms, this returns an empty array, so callers
    /// get no sides instead of null.
    /// </summary>
    public static Transform[] WheelSides() =>
        FerrisWheelController.instance == null ? new Transform[0]
            : (Transform[])Scenes.Field(typeof(FerrisWheelController), "_sideTransforms").GetValue(FerrisWheelController.instance) ?? new Transform[0];

    /// <summary>What the player would see, a line a part.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        var lobby = Lobby.instance;
        // An absent Lobby reads as hidden; the time scale prints to at most two decimals, for
        // example "1" or "0.5".
        text.AppendLine($"scene {EngineHost.SceneIndex}, lobby {(lobby != null && lobby.isShowing ? "shown" : "hidden")}, time scale {Time.timeScale:0.##}");
        var screens = EngineHost.LiveObjects.Where(go => ScreenNames.Contains(go.name) && go.activeInHierarchy).Select(go => go.name);
        text.AppendLine("screens: " + string.Join(", ", screens));
        // FillFront is the continue screen's front image; its fill amount prints to two decimals
        // when the object is found.
        var countdownBar = GameObject.Find("FillFront");
        if (countdownBar != null) text.AppendLine($"countdown bar {countdownBar.GetComponent<Image>().fillAmount:0.00}");
        // Texts with an alpha below 0.05 are marked faded out; the level notifier, which Scenes
        // builds with alpha 0, shows this way.
        foreach (var adapter in Object.FindObjectsOfType<TextAdapter>().Where(t => !string.IsNullOrEmpty(t.text)))
            text.AppendLine($"text {adapter.name}: \"{adapter.text}\"{(adapter.color.a < 0.05f ? " (faded out)" : "")}");
        var ammo = Object.FindObjectOfType<AmmoDisplay>();
        if (ammo != null)
        {
            // The unit images are classed by exact colour; an image in any other colour, including
            // the display's own if it has one, is counted as neither left nor used.
            var units = ammo.GetComponentsInChildren<Image>();
            text.AppendLine($"ammo: {units.Count(u => u.color == ammo.AvailableColor)} left, {units.Count(u => u.color == ammo.UnavailableColor)} used");
        }
        // The bad check comes first, so a side that is both bad and coloured shows as red; a null
        // side shows as gone.
        var sides = WheelSides().Select(s => s == null ? "gone"
            : s.GetComponent<BarrelSideColor>() is var c && c.IsBad ? "red" : c.IsColored ? "coloured" : "plain");
        // Printed only when the wheel has sides, for example "wheel (0.00): 0:plain 1:red".
        if (sides.Any()) text.AppendLine($"wheel ({FerrisWheelController.instance.GetSpeed():0.00}): " + string.Join(" ", sides.Select((s, i) => $"{i}:{s}")));
        var items = Object.FindObjectsOfType<SlimeScollItem>().Select(i => $"{i.BossIndex}:{(i.GetComponent<Button>().interactable ? "unlocked" : "locked")}");
        if (items.Any()) text.AppendLine("boss items: " + string.Join(" ", items));
        var slime = Assets.Game.Scripts.Gameplay.SlimeBallController.instance;
        if (slime != null)
        {
            var nodes = slime.GetComponentsInChildren<Rigidbody>();
            // Math.Max keeps the divisor at least 1, so a ball with no rigidbodies gives a zero
            // vector instead of dividing by zero.
            var push = nodes.Aggregate(Vector3.zero, (sum, node) => sum + node.velocity) / Math.Max(nodes.Length, 1);
            text.AppendLine($"slime material: {slime.GetSlimeMaterial().name}, nodes' mean velocity {push}");
        }
        var background = GameObject.Find("Background");
        if (background != null) text.AppendLine("background " + background.GetComponent<SpriteRenderer>().color);
        if (Camera.main != null) text.AppendLine($"camera size {Camera.main.orthographicSize:0.###} at {Camera.main.transform.position}");
        var playing = Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name);
        text.AppendLine($"sound volume {AudioListener.volume}, playing: {string.Join(", ", playing)}");
        // This is PlayerProgression's cached object, so it includes changes not yet written to
        // PlayerPrefs.
        var progress = PlayerProgression.LoadPlayerProgress();
        // Saved levels print as difficulty.index pairs, for example "2.1 3.0", or as none while no
        // level set exists.
        text.Append($"progress: level {progress.Level}, high score {progress.HighScore}, bosses [{string.Join(", ", progress.UnlockedBosses)}], " +
                    $"level set {(progress.SavedLevels == null ? "none" : string.Join(" ", progress.SavedLevels.Select(l => $"{l.Difficulty}.{l.LevelIndex}")))}");
        return text.ToString();
    }
}
