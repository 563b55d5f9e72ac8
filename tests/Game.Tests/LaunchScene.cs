/*
 * Static builders that create, in code, the objects and inspector references the launch tests use,
 * each returning the component a test keeps. They are called inside EngineHost.Build. WaitingRoom
 * combines most of the others into a whole scene and reuses BRILELORManager.instance when one
 * exists. Objects sit at z 0 unless moved, with the main camera at z -10. Click projects an
 * object's world position through that camera to a screen tap, so clickable objects get a collider
 * through Obj's flag. Toys and PlaceToy share one geometry: rod points in millimetres, turned into
 * pixels by the dpi passed in.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// The objects and inspector references the launch scenes hold (scene files are not written):
/// loading, mode choice, unlock screen, curtain, waiting room and a patient scene's root.
public static class LaunchScene
{
    /// <summary>
    /// The position is set after parenting, so x and y are world coordinates. The collider flag
    /// adds a default-sized BoxCollider.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool collider = false)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0);
        if (collider) go.AddComponent<BoxCollider>();
        return go;
    }

    /// <summary>
    /// A mono clip at 44100 Hz with 44100 * seconds samples, e.g. 88200 for 2 s. Tests look for its
    /// name in the host's printed "play " lines.
    /// </summary>
    public static AudioClip Clip(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }

    /// <summary>
    /// The MainCamera tag lets Camera.main, and so Click, find this camera.
    /// </summary>
    public static void Camera()
    {
        var cam = Obj("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
    }

    /// The toy detection, kept across scenes, knowing toys 1 to 3 (triangles in millimetres whose shapes differ),
    /// on a device whose screen density (160 dpi) is already known, so no density list is fetched.
    public static BRILELORManager Toys(bool singleton = true)
    {
        // Fixes the screen density at 160 dpi for every detector built here.
        BRILELORUtils.OverrideDPI(160f);
        var m = Obj("BRILELORManager").AddComponent<BRILELORManager>();
        // Sets the private instance field singleton by reflection. False gives a second detector
        // that does not stand as BRILELORManager.instance.
        typeof(BRILELORManager).GetField("singleton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(m, singleton);
        m.useNewMethod = true;
        m.rods = new List<BRILELORRod>();
        // Each rod has p1 at the origin, p2 at (40n, 0) and p3 from this table. Toy 1 is
        // equilateral with side 40, since 20² + 34.64² ≈ 1600.
        Vector2[] thirdPoints = { new Vector2(20, 34.64f), new Vector2(0, 20), new Vector2(0, 90) };
        for (int n = 1; n <= 3; n++) m.rods.Add(new BRILELORRod { number = n, name = "" + n, p1 = Vector2.zero, p2 = new Vector2(40 * n, 0), p3 = thirdPoints[n - 1] });
        return m;
    }

    /// Places toy n with its three points at the given dots per inch.
    public static void PlaceToy(BRILELORManager m, int n, float dpi, int firstFinger = 0)
    {
        // First throws if no rod has number n.
        BRILELORRod rod = m.rods.First(r => r.number == n);
        Vector2[] ps = { rod.p1, rod.p2, rod.p3 };
        // Pixel = origin + mm * dpi / 25.4. For toy 1's p2 at 160 dpi, 40 * 160 / 25.4 ≈ 252, so
        // the touch lands near (552, 400). Finger ids run from firstFinger to firstFinger + 2.
        for (int i = 0; i < 3; i++) EngineHost.TouchDown(firstFinger + i, new Vector2(300 + 250 * firstFinger, 400) + ps[i] * dpi / 25.4f);
    }

    public static void LiftToys()
    {
        // Lifts only fingers 0 to 2, so a toy placed with firstFinger 3 stays down.
        for (int i = 0; i < 3; i++) EngineHost.TouchUp(i);
    }

    /// <summary>
    /// Returns a DoctorAudioManager with its music source set and two voice-over sources as
    /// children.
    /// </summary>
    public static AudioManager Audio()
    {
        var go = Obj("AudioManager");
        go.AddComponent<AudioSource>();
        var m = go.AddComponent<DoctorAudioManager>();
        m.musicSource = Obj("Music", go.transform).AddComponent<AudioSource>();
        Obj("Voiceovers", go.transform).AddComponent<AudioSource>();
        Obj("Voiceovers2", go.transform).AddComponent<AudioSource>();
        return m;
    }

    /// <summary>
    /// The two buttons sit at x -3 and 3 under the panel, each with a collider. The play sound's
    /// clip is named mode_play.
    /// </summary>
    public static ModeSelectionScreen ModeChoice()
    {
        var s = Obj("ModeSelectionScreen").AddComponent<ModeSelectionScreen>();
        s.bg = Obj("bg", s.transform).AddComponent<SpriteRenderer>();
        s.panel = Obj("panel", s.transform);
        s.buttonToys = Obj("toys", s.panel.transform, -3, 0, true);
        s.buttonFingers = Obj("fingers", s.panel.transform, 3, 0, true);
        s.playSnd = Clip("mode_play");
        return s;
    }

    /// <summary>
    /// An AlphaTweenable on an object that also carries a SpriteRenderer.
    /// </summary>
    static AlphaTweenable Fade(string name, Transform parent)
    {
        var go = Obj(name, parent);
        go.AddComponent<SpriteRenderer>();
        return go.AddComponent<AlphaTweenable>();
    }

    /// <summary>
    /// Builds the unlock screen with its fades, buttons and sounds, and gives it the passed
    /// detector as its alternativeDetectionManager.
    /// </summary>
    public static UnlockScreen Unlock(BRILELORManager toys)
    {
        var go = Obj("UnlockScreen");
        go.AddComponent<AudioSource>();
        var u = go.AddComponent<UnlockScreen>();
        Transform t = go.transform;
        u.unlock = Fade("unlock", t); u.unlocked = Fade("unlocked", t); u.bottom = Fade("bottom", t);
        u.rod1 = Fade("rod1", t); u.rod2 = Fade("rod2", t); u.rod3 = Fade("rod3", t);
        u.restart = Obj("restart", t, 0, -4, true);
        u.info = Obj("info", t, 5, 4, true);
        u.back = Obj("back", t, -5, 4, true);
        // A 20 by 20 collider moved to z 5, farther from the camera than the buttons at z 0,
        // stands for a tap anywhere on the screen.
        u.wholeScreen = Obj("wholeScreen", t, 0, 0, true);
        u.wholeScreen.GetComponent<BoxCollider>().size = new Vector3(20, 20, 1);
        u.wholeScreen.transform.position = new Vector3(0, 0, 5);
        u.rope = Obj("rope", t);
        u.soundRod1 = Clip("rod1"); u.soundRod2 = Clip("rod2"); u.soundRod3 = Clip("rod3");
        // soundPlay uses the clip named unlock_back.
        u.soundRodMistake = Clip("rod_mistake"); u.soundPlay = Clip("unlock_back");
        u.alternativeDetectionManager = toys;
        return u;
    }

    /// <summary>
    /// One 2-second localizable clip under the given name.
    /// </summary>
    static LocalizableAudioClip[] Lines(string name) { return new[] { new LocalizableAudioClip(Clip(name, 2f)) }; }

    public static AudioLib Voices()
    {
        var lib = Obj("AudioLib").AddComponent<AudioLib>();
        lib.voListWaitingRoomWelcomeLoc = Lines("vo_welcome");
        lib.voListWaitingRoomWaitingForSelectionLoc = Lines("vo_waiting_for_selection");
        lib.voListWaitingRoomAfterSelectionLoc = Lines("vo_after_selection");
        lib.voListWaitingRoomXrayBoyNoseHoseOnSelection = new[] { Clip("vo_boy_nose_hose") };
        lib.voListWaitingRoomXrayBoyBrokenRibsOnSelection = new[] { Clip("vo_boy_broken_ribs") };
        lib.voListWaitingRoomGeneralPatientXRayBoyOnSelection = new[] { Clip("vo_boy_general") };
        lib.sfxListExaminationCompleted = new List<AudioClip> { Clip("examination_completed") };
        lib.voListAllBetterLoc = Lines("vo_all_better");
        return lib;
    }

    /// The persistent UI: home buttons, mode buttons and one panel per listed state.
    public static ControllerUI UI(params UIState[] panels)
    {
        var ui = Obj("ControllerUI").AddComponent<ControllerUI>();
        ui.ingameHomeButton1 = Obj("home1", ui.transform, -6, 4, true).AddComponent<UIButton>();
        ui.ingameHomeButton2 = Obj("home2", ui.transform, -6, 3, true).AddComponent<UIButton>();
        ui.ingameHomeButton1.onClick.Add(new EventDelegate(ui, "HandleIngameHomeButton1Press"));
        ui.ingameHomeButton2.onClick.Add(new EventDelegate(ui, "HandleIngameHomeButton2Press"));
        ui.ingameHomeButton2UITexture = ui.ingameHomeButton2.gameObject.AddComponent<UITexture>();
        ui.openModeMenuButtonFingers = Obj("modeFingers", ui.transform);
        ui.openModeMenuButtoToys = Obj("modeToys", ui.transform);
        // An empty array, not null.
        ui.firstPlayRods = new GameObject[0];
        ui.reminderRods = new[] { Obj("reminderRod", ui.transform) };
        ui.playButtonCircle = Obj("playCircle", ui.transform);
        ui.playButtonArrow = Obj("playArrow", ui.transform);
        ui.UIMenusInfo = panels.Select(st => new MenuInfo { uiState = st, mainPanelGO = Obj("panel_" + st, ui.transform) }).ToList();
        return ui;
    }

    public static CurtainController Curtain()
    {
        var c = Obj("Curtain").AddComponent<CurtainController>();
        var anim = Obj("curtainLeft", c.transform).AddComponent<Animation>();
        foreach (string clip in new[] { "curtainDeformWhileMovingOut", "curtainDeformWhileMovingIn" }) anim.AddClip(new AnimationClip { name = clip }, clip);
        c.curtainAnims = new[] { anim };
        c.curtainCam = Obj("curtainCam", c.transform).AddComponent<UnityEngine.Camera>();
        c.loadingIconStethoscope = Obj("stethoscope", c.transform).AddComponent<SpriteRenderer>();
        c.sfxCurtainOpen = Clip("curtain_open");
        c.sfxCurtainClose = Clip("curtain_close");
        return c;
    }

    /// A blank After Effects prefab registered under a Resources path.
    static string AEPrefab(string path)
    {
        var go = new GameObject(path);
        go.AddComponent<AfterEffectAnimation>().composition = new AECompositionTemplate { totalFrames = 30, frameDuration = 1f / 30f };
        EngineHost.RegisterResource(path, EngineHost.MakeAsset(go));
        return path;
    }

    /// <summary>
    /// Three chair positions, and four examinations each with one idle and one transition entry.
    /// Paths look like "AE/patient2_exam1_waiting" for p 2 and e 1.
    /// </summary>
    static Patient Seated(int p, Transform room)
    {
        var patient = new Patient { bringCurtainInXFramesBeforeEnd = 5, chairXPositions = new List<float> { -10, 0, 10 }, AEOverrideInRenderers = new List<SpriteRenderer>() };
        patient.containerTransform = Obj("patient" + p, room).transform;
        for (int e = 0; e < 4; e++)
        {
            string path = "AE/patient" + p + "_exam" + e;
            var play = new WaitingRoomAEAnimPlayInfo { startFrame = 1, endFrame = 30, afterEffectAnimationPathWaiting = AEPrefab(path + "_waiting"), afterEffectAnimationPathSelected = AEPrefab(path + "_selected") };
            // The magazine boy stands up within his idle animation.
            var standUp = p == 1 ? new WaitingRoomAEAnimPlayInfo { startFrame = 1, endFrame = 30 } : play;
            patient.examinations.Add(new Examination { waitingRoomAEAnimPlayInfoIdle = { play }, waitingRoomAEAnimPlayInfoTransitionToGameplay = { standUp } });
        }
        return patient;
    }

    /// The waiting-room scene with the persistent objects a first launch brings along.
    public static WaitingRoomController WaitingRoom()
    {
        Camera();
        Audio();
        Voices();
        // The detector is built only when none exists yet, so a reload does not add a second one.
        if (BRILELORManager.instance == null) Toys();
        ModeChoice();
        Unlock(BRILELORManager.instance);
        UI(UIState.idle, UIState.titlescreen, UIState.showingInstructionsWithRods);
        Curtain();
        var w = Obj("WaitingRoomController").AddComponent<WaitingRoomController>();
        Transform room = w.transform;
        w.titleLogo = Obj("titleLogo", room, 0, 10);
        w.cuffWithPlayButton = Obj("cuff", room, 0, -10);
        w.titlescreenElementsContainer = Obj("titleElements", room);
        // Title elements start inactive.
        w.titlescreenElementsContainer.SetActive(false);
        w.titlescreenUIContainer = Obj("titleUI", room);
        w.magazineStacks = Enumerable.Range(0, 3).Select(i => Obj("magazines" + i, room).AddComponent<SpriteRenderer>()).ToList();
        w.sfxPressPlay = Clip("press_play");
        w.bgMusicClips = new List<AudioClip> { Clip("waiting_room_music", 60f) };
        w.aeAnimationMagazineBoy = Obj("magazineBoy", room).AddComponent<AfterEffectAnimation>();
        w.waterTankFX = Obj("waterTank", room);
        w.magazineFrontTransform = Obj("magazineFront", room).transform;
        w.bloodPressureCuff = Obj("bpCuff", room);
        w.bloodPressurePump = Obj("bpPump", room);
        w.bloodPressureDial = Obj("bpDial", room).AddComponent<RadialDial>();
        w.playbuttonArrow = Obj("playArrow", room);
        // Three patients, indexed 0 to 2.
        w.patients = Enumerable.Range(0, 3).Select(p => Seated(p, room)).ToList();
        return w;
    }

    /// Taps the middle of an object as the main camera shows it.
    public static void Click(GameObject go)
    {
        // Needs the camera from Camera() to exist, since Camera.main does the projection.
        Vector3 p = UnityEngine.Camera.main.WorldToScreenPoint(go.transform.position);
        EngineHost.Tap(new Vector2(p.x, p.y));
    }
}
