// The engine's part: the scenes, made in code as the scene files would make them, with
// placeholder art (blank sprites, materials, meshes and clips).
using System;
using System.Linq;
using System.Reflection;
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Logic;
using Assets.Game.Scripts.UI;
using Assets.Scripts.UI;
using DefKit;
using ELBELIA.Motion;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code by making GameObjects, adding components and filling their serialized
/// fields through reflection, the way a scene file would wire them. BuildStartup makes the shared
/// UI and GameStarter, and Commands registers BuildLobby and BuildGame for indices 0 and 2. Within
/// a scene, objects are wired to each other by passing the components just created into Set. Add
/// and Set take alternating pairs of field name and value, and throw when a name matches no field
/// on the type or its bases. Art and audio are blank objects identified only by their names.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These are the indices under which Commands registers BuildLobby and BuildGame.
    /// </summary>
    public const int LobbyScene = 0, GameScene = 2;
    public const string RateUsAddress = "https://example.com/slime-page";

    /// <summary>
    /// Handed to LevelIndicator as its completed and uncompleted colours.
    /// </summary>
    static readonly Color Completed = new Color(0.3f, 0.9f, 0.3f), Uncompleted = new Color(0.3f, 0.3f, 0.3f);

    /// <summary>Built at launch: the shared UI, kept across loads, and GameStarter.</summary>
    public static void BuildStartup()
    {
        var shared = Obj("SharedUi");
        var panel = Obj("LobbyPanel", shared.transform);
        // The Lobby gets the panel through its private _panel field, and the Play button below
        // calls back into this same Lobby.
        var lobby = Add<Lobby>(shared, "_panel", panel);
        Add<SharedUi>(shared);
        Add<IronSourceManager>(shared);
        // The debug flag is set on the shared object, which is built once for each launch.
        Add<GameConfiguration>(shared, "_debugMode", true);
        // This Play only calls UpdateLobbyButtons(false); the lobby scene has its own Play button,
        // which reloads the game scene.
        Button("Play", panel.transform, () => lobby.UpdateLobbyButtons(false));
        var lobbyButtons = panel.AddComponent<LobbyButtons>();
        // The sound button's own Image is passed as _buttonImage, next to two sprites ordered off
        // first and on second.
        var sound = Button("Sound", panel.transform, lobbyButtons.ToggleSound);
        // The RateUs and NoAds buttons are made without a handler, so they only serve as field
        // values.
        Set(lobbyButtons, "_soundBtnStates", new[] { new Sprite("Sound off"), new Sprite("Sound on") },
            "_buttonImage", sound.GetComponent<Image>(), "_facebookPageURL", RateUsAddress,
            "_rateUsButton", Button("RateUs", panel.transform), "_noAdsButton", Button("NoAds", panel.transform));
        // GameStarter gets a root object of its own, outside SharedUi.
        Add<GameStarter>(Obj("GameStarter"));
    }

    /// <summary>Scene 0: the boss collection.</summary>
    public static void BuildLobby()
    {
        // Each scene builder makes its own main camera, tagged MainCamera and placed at z -10.
        MainCamera();
        var item = Prefab(Obj("BossItem"));
        Image("Thumb", item.transform);
        // Thumb is created before Lock, which makes it child 0; that is why GetChild(0) finds the
        // thumbnail image.
        Add<SlimeScollItem>(item, "_locker", Image("Lock", item.transform), "_thumbnail", item.transform.GetChild(0).GetComponent<Image>());
        item.AddComponent<Button>();
        item.AddComponent<Image>();
        var root = Obj("SlimesScroller");
        var noSlimes = Text("NoSlimes", root.transform, "No slimes unlocked yet");
        // The no-slimes text starts inactive and is handed to SlimesScroller as _noSlimesUI.
        noSlimes.gameObject.SetActive(false);
        // Range(10, 10) gives ten thumbnails, named Boss 10 to Boss 19.
        Add<SlimesScroller>(root, "_itemPrefab", item, "_itemsContainer", Obj("Items", root.transform).transform,
            "_noSlimesUI", noSlimes.gameObject, "_thumbs", Enumerable.Range(10, 10).Select(i => new Sprite("Boss " + i)).ToArray());
        // In the lobby the slime ball is a prefab given to SlimeLoader, while the game scene
        // places its ball directly.
        var slimePrefab = Prefab(SlimeBall("Slime", null));
        Add<SlimeLoader>(Obj("SlimeLoader"), "_slimePrefab", slimePrefab);
        // No ball exists here, so the dragger's mass-spring model is null.
        Dragger(null, Obj("Dragger"));
        var killZone = Obj("KillZone");
        // The kill zone sits 12 units below the origin, with a collider and LoadSlimeOnCollision.
        killZone.transform.position = new Vector3(0, -12, 0);
        killZone.AddComponent<Collider>();
        killZone.AddComponent<LoadSlimeOnCollision>();
        Button("Play", Obj("LobbyUI").transform, () => SharedUi.instance.ReloadGameScene(false));
    }

    /// <summary>Scene 2: the wheel, the ball, the shots and the game's UI.</summary>
    public static void BuildGame()
    {
        var camera = MainCamera();
        var world = Obj("World");
        // The Shakeable lives on World and is passed to the camera's CameraYShake as _shaker.
        var shaker = world.AddComponent<Shakeable>();
        Add<CameraYShake>(camera.gameObject, "_shaker", shaker);
        var container = Obj("WorldContainer", world.transform);
        var background = Sprite("Background", container.transform);
        var stage = Sprite("Stage", container.transform);
        stage.gameObject.AddComponent<ScaleAppearance>();
        // There is one colour set: a white stage on a grey background.
        Add<StageThemes>(stage.gameObject, "_stage", stage, "_background", background,
            "colorSets", new[] { new StageThemes.ColorSet { StageColor = Color.white, BackColor = Color.gray } });
        Sprite("Decoration", container.transform).gameObject.AddComponent<RandomSprite>().sprites =
            new[] { new Sprite("Cloud"), new Sprite("Star"), new Sprite("Moon") };
        var wheel = Obj("Wheel", container.transform);
        Wheel(wheel);
        // Viewport (0.5, 1) is the top centre of the screen, and z 10 is the distance in front of
        // the camera.
        Add<MoveToEdgeOfScreen>(Obj("TopEdge", container.transform), "ViewportPos", new Vector3(0.5f, 1, 10));
        var ball = SlimeBall("SlimeBall", null);
        // The shadow follows the ball's transform, with black at 0.4 alpha and ground height -0.8.
        Add<ToonShadow>(Sprite("Shadow", container.transform).gameObject, "_target", ball.transform,
            "_shadowColor", new Color(0, 0, 0, 0.4f), "_groundHeight", -0.8f);
        // The marker sits at y -6, is passed to SlimeManager as the shot start, and has
        // HideOnExplosion.
        var marker = Obj("ShotStart", world.transform);
        marker.transform.position = new Vector3(0, -6, 0);
        marker.AddComponent<HideOnExplosion>();
        var looseBall = Obj("LooseBall", world.transform);
        looseBall.transform.position = new Vector3(3, -6, 0);
        looseBall.AddComponent<Rigidbody>();
        looseBall.AddComponent<Collider>();
        // LooseBall has a rigidbody and a collider, and its SlimeShotCollision targets itself.
        Add<SlimeShotCollision>(looseBall, "_target", looseBall);

        var game = Obj("Game");
        // LevelManager, SlimeManager and GameManager share the Game object and are cross-wired by
        // later Set calls.
        var levelManager = game.AddComponent<LevelManager>();
        var slimeManager = game.AddComponent<SlimeManager>();
        var gameManager = game.AddComponent<GameManager>();
        gameManager.InterstitialDelay = 1f;
        Sounds(game.AddComponent<SingleSoundPlayer>(), "Grow");
        var hitParticles = Obj("HitParticles", game.transform);
        // The hit particles start inactive; their ParticleSystem is added inside the SlimeManager
        // Set below.
        hitParticles.SetActive(false);
        var explosion = Obj("ExplosionParticles", game.transform).AddComponent<ParticleSystem>();
        explosion.gameObject.AddComponent<ParticlesSlimeColor>();
        var explosionSound = Obj("ExplosionSound", game.transform);
        // PlayOnStart is set while the object is still inactive, and the object is deactivated
        // right after.
        Sounds(explosionSound.AddComponent<SingleSoundPlayer>(), "Explosion").PlayOnStart = true;
        explosionSound.SetActive(false);
        var soundPlayer = Obj("Sounds", game.transform).AddComponent<SoundPlayer>();
        // Each source is a child of Game, carrying a clip named like the source; roaming gets two
        // sources.
        Set(soundPlayer, "coughtPigeonsAS", Source("Catch", game), "jumpAS", Source("Jump", game), "landAS", Source("Land", game),
            "levelUpAS", Source("LevelUp", game), "bossLevelAS", Source("BossLevel", game),
            "pigeonRoamAS", new[] { Source("Roam 1", game), Source("Roam 2", game) });
        // This dragger gets the game ball's PhysXMassSpringModel, unlike the lobby's, which gets
        // null.
        Dragger(ball, Obj("Dragger", game.transform));

        var ui = Obj("GameUI");
        var bossNotice = Text("BossNotice", ui.transform, "Boss incoming!").gameObject;
        bossNotice.SetActive(false);
        var celebration = Text("BossCelebration", ui.transform, "Boss unlocked!").gameObject;
        celebration.SetActive(false);
        // The difficulties 1 to 5 match the five groups RandomLevels builds.
        Set(levelManager, "_predefinedLevelsContainer", PredefinedLevels(game.transform), "_randomLevelsContainer", RandomLevels(game.transform),
            "_slimeManager", slimeManager, "_explosionParticles", explosion, "_slimeController", ball.GetComponent<SlimeBallController>(),
            "_explosionSound", explosionSound, "_background", background, "_bossStartNotifier", bossNotice,
            "_levelSetDifficulties", new[] { 1, 2, 3, 4, 5 });

        // The shot prefab is put on layer 10.
        var shot = Prefab(Obj("SlimeShot"));
        shot.layer = 10;
        // The MeshRenderer must exist before the Set below, because _slimeBallRenderer is read
        // with GetComponent.
        shot.AddComponent<MeshRenderer>();
        shot.AddComponent<Collider>();
        var splatter = Prefab(Obj("Splatter"));
        splatter.AddComponent<ParticlesSlimeColor>();
        Sounds(shot.AddComponent<SingleSoundPlayer>(), "Shoot");
        // Arguments are evaluated left to right, so the rigidbody and trail are added before the
        // renderer is looked up.
        Add<SlimeShotController>(shot, "_rigidbody", shot.AddComponent<Rigidbody>(), "_trail", shot.AddComponent<TrailRenderer>(),
            "_slimeBallRenderer", shot.GetComponent<MeshRenderer>(), "_splatterParticlesPrefab", splatter);
        var success = Prefab(Obj("SuccessShot"));
        var successParticles = Obj("SuccessParticles", success.transform);
        successParticles.AddComponent<ParticleSystem>();
        successParticles.SetActive(false);
        Add<SuccessShot>(success, "_renderer", success.AddComponent<MeshRenderer>(), "_explosionParticles", successParticles);
        // The shot force is 2000 along y, and the hit force is 50; the centre-ball layer mask is 1
        // << 8, which is 256.
        Set(slimeManager, "_shotForce", new Vector3(0, 2000, 0), "_hitForceMagnitude", 50f, "_mainCamera", camera,
            "_worldContainer", container.transform, "_slimeShotPrefab", shot, "_slimeSuccessShotPrefab", success,
            "_slimeRenderer", ball.GetComponent<MeshRenderer>(), "_slimeShotStartPositionMarker", marker.transform,
            "_physXMassSpringModel", ball.GetComponent<PhysXMassSpringModel>(), "_hitParticles", hitParticles.AddComponent<ParticleSystem>(),
            "_centerBallCollidersLayer", (LayerMask)(1 << 8));

        var levelIndicator = Obj("LevelIndicator", ui.transform);
        var bars = Obj("ProgressBars", levelIndicator.transform);
        var notifier = Text("LevelNotifier", levelIndicator.transform);
        // The notifier starts at alpha 0, so Show marks it faded out until something raises the
        // alpha.
        notifier.color = new Color(1, 1, 1, 0);
        var avatar = Image("BossAvatar", levelIndicator.transform);
        // The indicator gets five progress bars and five boss avatars, and an Animator on the
        // avatar image.
        Add<LevelIndicator>(levelIndicator, "_levelText", Text("LevelText", levelIndicator.transform),
            "_progressBars", Enumerable.Range(1, 5).Select(i => Image("Bar " + i, bars.transform)).ToArray(),
            "_bossProgressBar", Image("BossProgress", levelIndicator.transform), "_bossAvatar", avatar,
            "_bossAvatars", Enumerable.Range(1, 5).Select(i => new Sprite("Boss avatar " + i)).ToArray(),
            "_levelNotifierText", notifier, "_completedColor", Completed, "_uncompletedColor", Uncompleted,
            "_bossAnimator", avatar.gameObject.AddComponent<Animator>());
        var unit = Prefab(Obj("AmmoUnit"));
        unit.AddComponent<Image>();
        var ammo = Obj("Ammo", ui.transform);
        // Show counts the ammo units by comparing them against these exact white and grey colours.
        Add<AmmoDisplay>(ammo, "UnitPrefab", unit, "AvailableColor", Color.white, "UnavailableColor", Color.gray);
        ammo.AddComponent<HideOnExplosion>();
        var scoreText = Text("Score", ui.transform, "0");
        scoreText.gameObject.AddComponent<TextSlimeColor>();
        var scoreDisplay = Add<ScoreDisplay>(Obj("ScoreDisplay", ui.transform), "_scoreText", scoreText,
            "_hitScaler", scoreText.gameObject.AddComponent<HitScaler>());
        var popup = Obj("ScorePopup", ui.transform);
        Add<InstantScoreDisplay>(popup, "generalMoveDirection", new Vector3(0, 2, 0), "scoreText", Text("PopupText", popup.transform));
        // The Shoot button calls ShootSlimeShot and hides itself on explosion.
        Button("Shoot", ui.transform, slimeManager.ShootSlimeShot).gameObject.AddComponent<HideOnExplosion>();

        var continueScreen = Obj("ContinueScreen", ui.transform);
        // The FillFront image created here is the one Show reports as the countdown bar.
        Add<ContinueScreen>(continueScreen, "RVButton", Button("WatchAd", continueScreen.transform), "SkipButton", Button("Skip", continueScreen.transform),
            "_scoreText", Text("ContinueScore", continueScreen.transform), "fillBack", Image("FillBack", continueScreen.transform),
            "fillFront", Image("FillFront", continueScreen.transform));
        continueScreen.SetActive(false);
        var gameOver = Obj("GameOverScreen", ui.transform);
        var gameOverScreen = Add<GameOverScreen>(gameOver, "_scoreText", Text("FinalScore", gameOver.transform),
            "_highScoreText", Text("HighScore", gameOver.transform));
        Button("PlayAgain", gameOver.transform, gameOverScreen.OnClickedPlayAgain);
        Button("BackToLobby", gameOver.transform, gameOverScreen.OnClickedBackToLobby);
        gameOver.SetActive(false);
        // GameManager is wired only after both screens exist; the celebration array holds a single
        // object.
        Set(gameManager, "_gameOverScreen", gameOverScreen, "_continueScreen", continueScreen.GetComponent<ContinueScreen>(),
            "_scoreDisplay", scoreDisplay, "_bossCelebration", new[] { celebration });

        var countdown = Text("Countdown", ui.transform);
        countdown.gameObject.SetActive(false);
        // The countdown text starts inactive and is given to ResumeCountdown together with the
        // game-over screen.
        Add<ResumeCountdown>(Obj("ResumeCountdown", ui.transform), "_countdownText", countdown, "_gameOverScreen", gameOverScreen);
        var debug = Obj("Debug", ui.transform);
        var menu = Obj("DebugMenu", debug.transform);
        var ads = Button("Ads", menu.transform);
        Button("LevelUp", menu.transform, gameManager.DebugLevelUp);
        Button("LevelDown", menu.transform, gameManager.DebugLevelDown);
        // The toggle is a child of Debug, not of the menu, so it stays visible when the menu is
        // hidden.
        Add<DebugPanel>(debug, "_panel", menu, "_toggleButton", Button("DebugToggle", debug.transform), "_adsButton", ads,
            "_adsBtnText", Text("AdsText", ads.transform));
        menu.SetActive(false);
    }

    /// <summary>Twelve sides around the wheel, tagged "Block", all in one container.</summary>
    static void Wheel(GameObject wheel)
    {
        // The side prefab is tagged Block and keeps its renderer disabled; FerrisWheelController
        // is given it as _pinPrefab.
        var side = Prefab(Obj("Side"));
        side.tag = "Block";
        side.transform.localScale = new Vector3(0.3f, 0.05f, 0.05f);
        side.AddComponent<MeshRenderer>().enabled = false;
        side.GetComponent<MeshRenderer>().sharedMaterial = new Material("Side");
        side.AddComponent<Collider>();
        side.AddComponent<BarrelSideColor>();
        side.AddComponent<BarrelSideAnimation>();
        var pins = Obj("Pins", wheel.transform).transform;
        // Twelve pins on radius 0.8 with rotation speed 0; pins and sides share one container, and
        // the layer masks are 1 << 11 (2048) and 1 << 9 (512).
        Add<FerrisWheelController>(wheel, "_numberOfPins", 12, "_radius", 0.8f, "_relativeColliderLength", 0.3f, "_rotationSpeed", 0f,
            "_pinsContainer", pins, "_sidesContainer", pins, "_pinPrefab", side,
            "_passableLayer", (LayerMask)(1 << 11), "_impassableLayer", (LayerMask)(1 << 9));
        // The wheel gets two tick clips and a tickPerSpeed of 0.3.
        Sounds(wheel.AddComponent<WheelSoundPlayer>(), "Tick 1", "Tick 2").tickPerSpeed = 0.3f;
    }

    /// <summary>Levels 1 to 10; 5 and 10 are bosses. Odd levels step through speeds, even ones follow a curve.</summary>
    static Transform PredefinedLevels(Transform parent)
    {
        var levels = Obj("PredefinedLevels", parent);
        levels.AddComponent<LevelsNamer>();
        // Each array is indexed by level number minus 1; level 5 takes slime 10, ammo 6 and 4
        // sides, and level 10 takes slime 11, ammo 8 and 4 sides.
        int[] slimes = { 0, 1, 2, 3, 10, 4, 5, 6, 7, 11 }, ammo = { 4, 5, 5, 6, 6, 6, 7, 7, 8, 8 }, sides = { 3, 2, 3, 3, 4, 3, 4, 4, 4, 4 };
        // Integer division makes levels 1 to 5 difficulty 1 and levels 6 to 10 difficulty 2; for
        // example, i 5 is level 6, with difficulty 2 and a curve.
        for (int i = 0; i < 10; i++) Level("Predefined " + (i + 1), levels.transform, i / 5 + 1, slimes[i], ammo[i], sides[i], i % 2 == 1);
        return levels.transform;
    }

    /// <summary>Five difficulty groups of three levels; the fifth holds boss levels.</summary>
    static Transform RandomLevels(Transform parent)
    {
        var groups = Obj("RandomLevels", parent);
        for (int d = 1; d <= 5; d++)
        {
            var group = Obj("Difficulty " + d, groups.transform);
            for (int i = 0; i < 3; i++)
                Level($"Random {d}.{i + 1}", group.transform, d, d == 5 ? 12 + i : (2 * d + i) % 10, 3 + d, Math.Min(d + 1, 4), i == 1);
        }
        return groups.transform;
    }

    static void Level(string name, Transform parent, int difficulty, int slime, int ammo, int sides, bool curve)
    {
        var level = Obj(name, parent).AddComponent<Level>();
        level.Difficulty = difficulty;
        // The middle speed grows with difficulty; difficulty 2 gives 0.4, 0.8 and 0.5. Curved
        // levels rise from 0.3 to 0.9 and fall back, and the others get an empty curve.
        level.levelData = new LevelData
        {
            Speeds = new[] { 0.4f, 0.7f + 0.05f * difficulty, 0.5f }, SlimeIndex = slime, TimeBetweenSpeedChange = 2.5f,
            SpeedCurve = curve ? new AnimationCurve(new Keyframe(0, 0.3f), new Keyframe(0.5f, 0.9f), new Keyframe(1, 0.3f)) : new AnimationCurve(),
            Ammo = ammo, BarrelSides = sides
        };
    }

    /// <summary>The slime ball: 20 material setups and eight nodes held by DefKit's model.</summary>
    static GameObject SlimeBall(string name, Transform parent)
    {
        var ball = Obj(name, parent);
        ball.AddComponent<MeshRenderer>().sharedMaterial = new Material("Slime ball");
        var model = ball.AddComponent<PhysXMassSpringModel>();
        var updater = ball.AddComponent<PhysXMeshUpdater>();
        for (int i = 0; i < 8; i++)
        {
            var node = Obj("Node " + i, ball.transform);
            // The nodes sit at 45° steps on a unit circle: node 0 at (0, 1), node 2 at (1, 0).
            node.transform.localPosition = new Vector3(Mathf.Sin(i * Mathf.PI / 4), Mathf.Cos(i * Mathf.PI / 4), 0);
            node.AddComponent<Joint>();
            var nodeModel = Obj("Model", node.transform);
            Add<SlimeBallNodeController>(node, "_rigidbody", node.AddComponent<Rigidbody>(), "_modelTransform", nodeModel.transform,
                "_modelRenderer", nodeModel.AddComponent<MeshRenderer>(), "_modelMesh", nodeModel.AddComponent<MeshFilter>());
        }
        // Collected after the loop, so the rigidbody of every node is included; the true argument
        // also takes inactive ones.
        model.m_rigidBodies = ball.GetComponentsInChildren<Rigidbody>(true);
        // Mesh types cycle through i % 3; for i 1, the colour is (17/20, 13/20, 18/20), which is
        // (0.85, 0.65, 0.9).
        var setups = Enumerable.Range(0, 20).Select(i => new SlimeMaterialData
        {
            BallMaterial = new Material($"Slime {i} ball"), NodeMaterial = new Material($"Slime {i} node"),
            NodeMeshType = (NodeMeshType)(i % 3), NodeMass = 1, NodeDrag = 2, NodeAngularDrag = 0.5f,
            MainColor = new Color(i * 37 % 20 / 20f, i * 13 % 20 / 20f, (19 - i) / 20f)
        }).ToArray();
        Add<SlimeBallController>(ball, "_slimeMaterialDatas", setups, "_meshUpdater", updater, "_nodeMeshes", new[]
        {
            new NodeMeshes { MeshType = NodeMeshType.Small, Mesh = new Mesh() }, new NodeMeshes { MeshType = NodeMeshType.Beehive, Mesh = new Mesh() }
        });
        return ball;
    }

    static void Dragger(GameObject ball, GameObject dragger)
    {
        dragger.AddComponent<AudioSource>();
        // With a null ball, which is the lobby case, the model field is left null.
        Add<RaycastDragger>(dragger, "_physXMassSpringModel", ball?.GetComponent<PhysXMassSpringModel>(),
            "_clips", new[] { new AudioClip("Squish 1", 0.3f), new AudioClip("Squish 2", 0.3f) });
    }

    static Camera MainCamera()
    {
        var go = Obj("MainCamera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        return go.AddComponent<Camera>();
    }

    /// <summary>
    /// Clips are assigned only to SingleSoundPlayer or WheelSoundPlayer, and any other component is
    /// returned unchanged; returning the player lets callers set more fields inline.
    /// </summary>
    static T Sounds<T>(T player, params string[] clips) where T : Component
    {
        var value = clips.Select(c => new AudioClip(c, 0.3f)).ToArray();
        if (player is SingleSoundPlayer single) single.Clips = value;
        if (player is WheelSoundPlayer wheel) wheel.Clips = value;
        return player;
    }

    static AudioSource Source(string name, GameObject parent)
    {
        var source = Obj(name, parent.transform).AddComponent<AudioSource>();
        source.clip = new AudioClip(name, 0.3f);
        return source;
    }

    static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Passing false keeps the local values, so a new child starts at its parent's origin.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Callers carry on building on the object MakePrefab returns, not on the one passed in.
    /// </summary>
    static GameObject Prefab(GameObject go) => EngineHost.MakePrefab(go);

    static SpriteRenderer Sprite(string name, Transform parent)
    {
        var renderer = Obj(name, parent).AddComponent<SpriteRenderer>();
        renderer.sprite = new Sprite(name);
        return renderer;
    }

    static TextAdapter Text(string name, Transform parent, string text = "")
    {
        var adapter = Obj(name, parent).AddComponent<TextAdapter>();
        adapter.text = text;
        return adapter;
    }

    static Image Image(string name, Transform parent) => Obj(name, parent).AddComponent<Image>();

    /// <summary>A button with its image; the call is what the inspector would wire to its click.</summary>
    static Button Button(string name, Transform parent, Action onClick = null)
    {
        var button = Obj(name, parent).AddComponent<Button>();
        // Every button gets an Image, and the listener is added only when a handler is given.
        button.gameObject.AddComponent<Image>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static T Add<T>(GameObject go, params object[] fields) where T : Component => Set(go.AddComponent<T>(), fields);

    /// <summary>Fills serialized fields by name, as the scene file would.</summary>
    static T Set<T>(T target, params object[] fields)
    {
        // Fields come as name and value pairs, so i steps by two; ("_radius", 0.8f) sets _radius
        // to 0.8.
        for (int i = 0; i < fields.Length; i += 2)
        {
            // A name with no matching field throws, naming the missing field.
            var field = Field(target.GetType(), (string)fields[i]) ?? throw new ArgumentException("no field " + fields[i]);
            field.SetValue(target, fields[i + 1]);
        }
        return target;
    }

    /// <summary>
    /// DeclaredOnly limits each lookup to one type, so the method walks BaseType until null; this
    /// is how private fields declared on base classes are found.
    /// </summary>
    internal static FieldInfo Field(Type type, string name) =>
        type == null ? null : type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) ?? Field(type.BaseType, name);
}
