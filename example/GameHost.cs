using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: builds the scene that the scripts look up and wire (blank placeholders for
/// art and sound), loads it, runs its frames and takes the player's commands.
/// </summary>
public class GameHost
{
    /// <summary>The methods that the scene's buttons call.</summary>
    static readonly string[] Buttons =
    {
        "playGame", "retryGame", "retryGame2", "showMaterialsMenu", "exitMaterialsMenu", "changeStackColor",
        "changeStackMaterial", "showAchievements", "exitAchievements", "resetBestHeight", "reverseTile",
        "startFromTheBestHeight", "changeAA", "showLeaderboard", "ShowRewardedAd", "switchSound",
        "OnAndroidTakeScreenShotAndShare", "RateUs",
    };

    /// <summary>
    /// Set only by Build, so they stay null on a GameHost not made by Start.
    /// </summary>
    public gameScript Game { get; private set; }
    public SoundManager Sound { get; private set; }
    public AchievementsPanelScript Achievements { get; private set; }
    public SoundButtonScript SoundButton { get; private set; }
    public ShareAndRateController ShareAndRate { get; private set; }
    public AltitudeEvents Altitude { get; private set; }
    public TileEffectScript TileEffect { get; private set; }
    public GameObject RemovalPlane { get; private set; }

    /// <summary>
    /// Dereferences Game.newStack on every read, which is why Status tests that field first.
    /// </summary>
    public Stack Stack => Game.newStack.GetComponent<Stack>();

    /// <summary>Builds and loads the scene and runs its first frame.</summary>
    public static GameHost Start()
    {
        // The GameObject constructor adds each new object to the static PlayerLoop.objects, so the
        // loop is reset before Build makes the scene, and Load follows Build so the scene exists
        // when it is loaded.
        PlayerLoop.Reset();
        GameHost host = new GameHost();
        host.Build();
        PlayerLoop.Load();
        PlayerLoop.Frame();
        return host;
    }

    public void Tap() => PlayerLoop.Frame(true);

    public void Wait(float seconds)
    {
        // The frame count is seconds over Time.deltaTime, rounded half to even and re-read on
        // every pass. With a delta of 0.02, wait 1 runs 50 frames and wait 0.05 gives 2.5, which
        // runs 2; zero or negative seconds run none.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) PlayerLoop.Frame();
    }

    /// <summary>Runs one typed command and returns the status line, or a one-line error.</summary>
    public string Execute(string line)
    {
        // At most two parts, so everything after the first word, spaces included, stays one
        // argument; a blank line has no words and only reports the status.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return Status();
        // Only a bare tap; tap with an argument falls through to the button test, fails it and
        // gets the unknown-command error.
        if (words[0] == "tap" && words.Length == 1)
        {
            Tap();
        }
        else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            // Reached only when the argument parses in the invariant culture, so 1.5 means one and
            // a half in any locale; a missing or bad number ends in the error.
            Wait(seconds);
        }
        else if (Buttons.Contains(words[0]) && Target(words[0]).GetType().GetMethod(words[0]).GetParameters().Length == words.Length - 1)
        {
            // The button must match by name and by parameter count, zero or one, before visibility
            // is tested, so a hidden button gets this error rather than the unknown-command one.
            if (!Shown(words[0])) return "error: the button '" + words[0] + "' isn't shown";
            Press(words[0], words.Skip(1).ToArray());
        }
        else
        {
            return "error: unknown command '" + line.Trim() + "': tap, wait S, or a button (" + string.Join(", ", Buttons) + ") with its argument if it takes one";
        }
        return Status();
    }

    /// <summary>Calls what the button calls, then runs the frame in which it was pressed.</summary>
    public void Press(string button, params object[] args)
    {
        // No Shown test here: only Execute refuses hidden buttons, so a direct call presses them
        // anyway.
        MonoBehaviour target = Target(button);
        try
        {
            // Reflection wraps what the button's method throws; the inner exception goes to
            // PlayerLoop.Report, so a failing button still gets its frame.
            target.GetType().GetMethod(button).Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            PlayerLoop.Report(e.InnerException);
        }
        PlayerLoop.Frame();
    }

    MonoBehaviour Target(string button)
    {
        // Searched in this order, so a method name that two scripts shared would go to the earlier
        // one; a name none of them has makes First throw InvalidOperationException.
        return new MonoBehaviour[] { Achievements, SoundButton, ShareAndRate, Game }.First(mb => mb.GetType().GetMethod(button) != null);
    }

    // The menu and game-over panels stay active and fade in and out through their animators.
    bool GameOverShown => Game.gameOverPanel.activeSelf && (Game.gameOverPanelAnimator.GetBool("showBlack") || Game.gameOverPanelAnimator.GetBool("showWhite"));

    /// <summary>Whether the button shows: the undo and the game-over panel's video are objects of their own; the other buttons always count as shown.</summary>
    bool Shown(string button)
    {
        // Uses activeInHierarchy, so an inactive ancestor hides the undo button too.
        if (button == "reverseTile") return Game.reverseTileButton.activeInHierarchy;
        // The video counts only while the game-over panel is active and faded in, and its direct
        // child named video, made in Build, is active.
        if (button == "ShowRewardedAd") return GameOverShown && Game.gameOverPanel.transform.Find("video").gameObject.activeInHierarchy;
        return true;
    }

    /// <summary>What the screen shows.</summary>
    public string Status()
    {
        bool gameOver = GameOverShown;
        // The menu counts only while its animator's show flag is set, since the panel itself stays
        // active; the rest are plain active flags, and only the true ones are listed, in this
        // order.
        var panels = new[]
        {
            ("menu", Game.menuPanel.activeSelf && Game.menuPanelAnimator.GetBool("show")), ("game over", gameOver),
            ("materials", Game.materialsPanel.activeSelf), ("achievements", Game.achievementsPanel.activeSelf),
            ("shop", Game.shopPanel.activeSelf), ("game complete", Game.gameCompletePanel.activeSelf),
            ("score", Game.scorePanel.activeSelf), ("diamonds", Game.diamondPanel.activeSelf),
        };
        string[] buttons = new[] { ("undo", "reverseTile"), ("video", "ShowRewardedAd") }.Where(b => Shown(b.Item2)).Select(b => b.Item1).ToArray();
        // Object equality makes a destroyed stack component count as null here too.
        GameObject tile = Game.newStack == null || Stack == null ? null : Stack.MovingTile;
        // The camera height has two decimals and a point in any locale, so the starting 27.6
        // prints as 27.60; the new-record mark also needs the game-over panel shown.
        return "score " + Game.scoreText.text + " | " + Game.bestScoreText.text + " | diamonds " + Game.diamondText.text
            + " | reverse cost " + Game.reversTileDiamondCost.text + (gameOver && Game.newRecord.gameObject.activeSelf ? " | new record" : "")
            + " | panels: " + string.Join(", ", panels.Where(p => p.Item2).Select(p => p.Item1))
            + (buttons.Length == 0 ? "" : " | buttons: " + string.Join(", ", buttons))
            + " | camera y " + Camera.main.transform.position.y.ToString("0.00", CultureInfo.InvariantCulture)
            + (tile == null ? " | no moving tile" : " | tile " + tile.transform.localPosition + " size " + tile.transform.localScale);
    }

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        // The Transform parent setter keeps the world position, so a child stays at the world
        // origin and gets a local position that cancels its parent's place; callers that need a
        // spot set localPosition afterwards.
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component => Make(name, parent, typeof(T)).GetComponent<T>();

    static GameObject At(GameObject go, float x, float y, float z)
    {
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Listing RectTransform makes the object's transform itself a RectTransform instead of a
    /// second component, which the casts in AchievementsPanel need.
    /// </summary>
    static Text Label(string name, Transform parent) => Make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();

    static Image Picture(string name, Transform parent, bool active = true)
    {
        GameObject go = Make(name, parent, typeof(RectTransform), typeof(Image));
        go.SetActive(active);
        return go.GetComponent<Image>();
    }

    static ParticleSystem Particles(string name, bool loop)
    {
        ParticleSystem ps = Add<ParticleSystem>(name);
        // A non-looping system stops on its own once its duration has passed.
        ps.loop = loop;
        return ps;
    }

    void Build()
    {
        Make("DataController", null, typeof(DataController));
        Sound = Add<SoundManager>("SoundManager");
        // Each public AudioClip field gets a clip named after it, and each public AudioSource
        // field gets its own source on the SoundManager object; the sound button below shares one
        // of these sources, so this loop must run first.
        foreach (FieldInfo f in typeof(SoundManager).GetFields())
        {
            if (f.FieldType == typeof(AudioClip)) f.SetValue(Sound, new AudioClip { name = f.Name });
            if (f.FieldType == typeof(AudioSource)) f.SetValue(Sound, Sound.gameObject.AddComponent<AudioSource>());
        }
        Make("EventSystem", null, typeof(EventSystem));
        ShareAndRate = Add<ShareAndRateController>("ShareAndRate");

        // The camera, with the plane below the view that removes what falls out of it.
        GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(AltitudeEvents), typeof(endGameMoving));
        // In Unity, Camera.main is the camera with this tag; Status reads its height.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(-26.6f, 27.6f, -26.6f);
        camera.transform.eulerAngles = new Vector3(36.6f, 45f, 0);
        camera.GetComponent<Camera>().fieldOfView = 22.5f;
        Altitude = camera.GetComponent<AltitudeEvents>();
        RemovalPlane = Make("Plane (remove tiles and rubble)", camera.transform, typeof(RemoveRubble));
        // With the camera at (-26.6, 27.6, -26.6) and rotation not applied to children, this puts
        // the plane at world (0, -42.4, 0), 70 below the camera, and as its child it moves with
        // it.
        RemovalPlane.transform.localPosition = new Vector3(26.6f, -70f, 26.6f);
        RemovalPlane.transform.localScale = new Vector3(3000f, 1f, 3000f);

        // Tile effects: three frames, the regrow burst prefab and the last-tile burst.
        TileEffect = Add<TileEffectScript>("TileEffect");
        for (int i = 0; i < 3; i++)
        {
            Image frame = Make("Frame" + i, TileEffect.transform, typeof(RectTransform), typeof(Image), typeof(SingleTileEffect)).GetComponent<Image>();
            frame.color = new Color(1, 1, 1, 0);
        }
        TileEffect.tileIncreaseEffectPrefab = Particles("TileIncreaseEffect", false);
        // Handed to PlayerLoop.Prefab, like the stack templates and asteroids; the last-tile burst
        // stays a plain scene object.
        PlayerLoop.Prefab(TileEffect.tileIncreaseEffectPrefab.gameObject);
        TileEffect.lastTileEffect = Particles("LastTileEffect", false);

        Make("Stack-sample").tag = "Stack-sample";

        Game = Add<gameScript>("GameController");
        Game.stack0 = StackPrefab("Stack0");
        Game.stack1 = StackPrefab("Stack1");
        Game.stack2 = StackPrefab("Stack2");

        // The interface: panels, texts and buttons.
        Transform canvas = Make("Canvas", null, typeof(RectTransform)).transform;
        Game.menuPanel = Make("MenuPanel", canvas, typeof(RectTransform), typeof(Animator));
        Game.menuPanelAnimator = Game.menuPanel.GetComponent<Animator>();
        Game.materialsPanel = Make("MaterialsPanel", canvas, typeof(RectTransform));
        // The first name after the group is the unlocked one: ocean starts selected with no lock
        // while every other colour shows its lock, and default does the same for materials.
        Choices(Game.materialsPanel.transform, "Colors", "ColorSelectedImage", "ocean", "random", "bee", "ocean", "desert", "volcano", "green", "rainbow", "purple");
        Choices(Game.materialsPanel.transform, "Materials", "MaterialSelectedImage", "default", "default", "circles", "streaks", "checkerboard", "leaves", "snowflakes", "moroccan", "butterflies");
        Game.materialsPanelDiamondText = Label("MaterialsPanelDiamondText", Game.materialsPanel.transform);
        Game.gameOverPanel = Make("GameOverPanel", canvas, typeof(RectTransform), typeof(Animator));
        Game.gameOverPanelAnimator = Game.gameOverPanel.GetComponent<Animator>();
        // Named video because Shown looks it up by that name under this panel.
        Make("video", Game.gameOverPanel.transform, typeof(RectTransform), typeof(Button));
        Game.newRecord = Label("NewRecord", Game.gameOverPanel.transform);
        Game.shopPanel = Make("ShopPanel", canvas, typeof(RectTransform));
        Game.gameCompletePanel = Make("GameCompletePanel", canvas, typeof(RectTransform));
        Game.scorePanel = Make("ScorePanel", canvas, typeof(RectTransform));
        Game.scoreText = Label("ScoreText", Game.scorePanel.transform);
        Game.bestScoreText = Label("BestScoreText", Game.scorePanel.transform);
        Game.diamondPanel = Make("DiamondPanel", canvas, typeof(RectTransform));
        Game.diamondText = Label("DiamondText", Game.diamondPanel.transform);
        Game.reverseTileButton = Make("ReverseTileButton", canvas, typeof(RectTransform), typeof(Button));
        Game.reversTileDiamondCost = Label("ReverseTileDiamondCost", Game.reverseTileButton.transform);
        Game.debugMessages = Label("DebugMessages", canvas);
        Game.achievementsPanel = AchievementsPanel(canvas);

        SoundButton = Make("SoundButton", canvas, typeof(RectTransform), typeof(Image), typeof(SoundButtonScript)).GetComponent<SoundButtonScript>();
        SoundButton.soundsOn = new Sprite { name = "soundsOn" };
        SoundButton.soundsOff = new Sprite { name = "soundsOff" };
        SoundButton.soundsButtonImage = SoundButton.GetComponent<Image>();
        SoundButton.playerAudioSource = Sound.playerAudioSource;

        // Lights and the scenery that AltitudeEvents switches on and off in its height bands.
        Game.stackLight = Add<Light>("StackLight").transform;
        Altitude.stackLight = Game.stackLight.GetComponent<Light>();
        Altitude.stackOppositeLight = Add<Light>("StackOppositeLight");
        Altitude.SpaceLight = Add<Light>("SpaceLight");
        Altitude.SpaceLightForStack = Add<Light>("SpaceLightForStack");
        // Scenery sits at rising heights, from the balloon at y 95 to the black hole at 1700.
        Altitude.airBalloon = At(Make("AirBalloon"), 30, 95, 10);
        Altitude.clouds = At(Make("Clouds"), 0, 100, 0);
        Game.helicopter = Altitude.helicopter = At(Make("Helicopter"), 20, 135, -10);
        Make("fuselage", Game.helicopter.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>().materials = new[] { new Material { name = "Canopy" }, new Material { name = "Body" } };
        Altitude.boeing = At(Make("Boeing"), 28, 190, -10);
        Altitude.airBalloonAudio = Make("airBalloonAudio", null, typeof(AudioSource), typeof(AudioTarget));
        Altitude.airBalloonAudio.GetComponent<AudioTarget>().target = Altitude.airBalloon.transform;
        Altitude.helicopterAudio = Make("helicopterAudio", null, typeof(AudioSource), typeof(AudioTargetHelicopter));
        Altitude.helicopterAudio.GetComponent<AudioTargetHelicopter>().target = Game.helicopter.transform;
        Altitude.boeingAudio = Make("boeingAudio", null, typeof(AudioSource), typeof(AudioTargetBoeing));
        Altitude.boeingAudio.GetComponent<AudioTargetBoeing>().target = Altitude.boeing.transform;
        Altitude.backgroundSkyParticles = Particles("BackgroundSkyParticles", true).gameObject;
        Altitude.cameraStarParticles = Particles("CameraStarParticles", true);
        Altitude.blackHoleStarParticles = Particles("BlackHoleStarParticles", true);
        Altitude.internationalSpaceStation = At(Make("ISS"), 60, 270, 40);
        Altitude.moon = At(Make("Moon"), 150, 380, 150);
        Altitude.mars = At(Make("Mars"), 150, 565, 150);
        Game.martiansShip = Altitude.martiansShip = At(Make("MartiansShip"), 40, 520, 40);
        Altitude.asteroids = new[] { At(Make("Asteroid0"), 80, 680, -20), At(Make("Asteroid1"), -20, 690, 80), At(Make("Asteroid2"), 60, 700, 60) };
        foreach (GameObject asteroid in Altitude.asteroids) PlayerLoop.Prefab(asteroid);
        Altitude.jupiter = At(Make("Jupiter"), 150, 780, 150);
        Altitude.saturn = At(Make("Saturn"), 150, 1050, 150);
        Altitude.uranus = At(Make("Uranus"), 150, 1285, 150);
        Altitude.neptune = At(Make("Neptune"), 150, 1500, 150);
        Altitude.blackHole = At(Make("BlackHole"), 40, 1700, 40);
        Altitude.reverseTileButton = Game.reverseTileButton;
    }

    /// <summary>A stack prefab: Stack and ColorTile over six tiles, with two-colour palettes and three-material textures.</summary>
    static GameObject StackPrefab(string name)
    {
        GameObject stack = PlayerLoop.Prefab(Make(name, null, typeof(Stack), typeof(ColorTile)));
        stack.tag = "Stack";
        for (int i = 0; i < 6; i++)
        {
            GameObject tile = Make("Tile", stack.transform, typeof(MeshRenderer));
            tile.tag = "Tile";
            // Tile i is 0.9 tall with its centre at -0.9 times (i + 1), so the first hangs at -0.9
            // and the sixth at -5.4 under the root, each 5.5 by 5.5 across.
            tile.transform.localPosition = new Vector3(0, -0.9f * (i + 1), 0);
            tile.transform.localScale = new Vector3(5.5f, 0.9f, 5.5f);
            tile.GetComponent<MeshRenderer>().materials = new[] { new Material { name = "Tile" } };
        }
        ColorTile colors = stack.GetComponent<ColorTile>();
        colors.stackMat = new Material { name = "StackMat" };
        // shade is a byte that rises by 25 for every public field of ColorTile, matching or not,
        // and wraps past 255: the first field sees 25, the tenth 250 and the eleventh 19, so
        // palettes differ by field.
        byte shade = 0;
        foreach (FieldInfo f in typeof(ColorTile).GetFields())
        {
            shade += 25;
            // Two opaque colours per palette, with the shade in the first one's red and the second
            // one's green.
            if (f.FieldType == typeof(Color32[])) f.SetValue(colors, new[] { new Color32(shade, 90, 200, 255), new Color32(230, shade, 60, 255) });
            // Three materials named after the field with 0, 1 and 2 appended.
            if (f.FieldType == typeof(Material[])) f.SetValue(colors, Enumerable.Range(0, 3).Select(i => new Material { name = f.Name + i }).ToArray());
        }
        return stack;
    }

    /// <summary>The shop's choices, "group/NAME", each with its selected image and, while locked, its lock.</summary>
    static void Choices(Transform panel, string group, string selectedImage, string unlocked, params string[] names)
    {
        Transform parent = Make(group, panel, typeof(RectTransform)).transform;
        foreach (string name in names)
        {
            Transform choice = Make(name, parent, typeof(RectTransform), typeof(Button)).transform;
            Picture(selectedImage, choice, name == unlocked);
            Picture("LockContent", choice, name != unlocked);
        }
    }

    /// <summary>The achievements panel: two sliders, the best-height text and each milestone's image, text and question mark.</summary>
    GameObject AchievementsPanel(Transform canvas)
    {
        GameObject panel = Make("AchievementsPanel", canvas, typeof(RectTransform), typeof(AchievementsPanelScript));
        Achievements = panel.GetComponent<AchievementsPanelScript>();
        // Named parts are set before the loop, which fills only GameObject fields still null, so
        // slider2FillArea keeps its object instead of becoming a picture.
        Achievements.slider = Add<Slider>("Slider", panel.transform);
        Achievements.slider2 = Add<Slider>("Slider2", panel.transform);
        Achievements.slider2FillArea = Make("Fill Area", Achievements.slider2.transform, typeof(RectTransform));
        Achievements.handle = (RectTransform)Make("Handle", Achievements.slider.transform, typeof(RectTransform)).transform;
        Achievements.handle2 = (RectTransform)Make("Handle2", Achievements.slider2.transform, typeof(RectTransform)).transform;
        Achievements.textBestHeight = (RectTransform)Label("TextBestHeight", panel.transform).transform;
        foreach (FieldInfo f in typeof(AchievementsPanelScript).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.GetValue(Achievements) == null))
        {
            bool questionMark = f.Name.EndsWith("QuestionMark");
            // A field name ending in Text gets a label and any other a picture; only the question
            // marks start shown, and the milestones themselves start hidden.
            GameObject milestone = f.Name.EndsWith("Text") ? Label(f.Name, panel.transform).gameObject : Picture(f.Name, panel.transform).gameObject;
            milestone.SetActive(questionMark);
            f.SetValue(Achievements, milestone);
        }
        // Hidden once its children exist; Status lists achievements from this active flag.
        panel.SetActive(false);
        return panel;
    }
}
