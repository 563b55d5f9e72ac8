/*
 * Builds the spelling round's scene: a camera at size 8, an audio manager, five rods, a
 * tongue-type examination controller and a GameManager wired to the patient's faces, a touchable
 * skull, the worm, the grass, the word text, a tray of four instruments, the vowel tray with its
 * finger-mode buttons, and in and out targets for each moving piece. The tests touch the scene
 * only through taps, Rod finger counts and elapsed time. They read back the word text, camera
 * size, positions, faces and the printed sound lines. The first test walks the whole pinch, cut,
 * clean, cover sequence; the others check the punch detour and the hint wobble.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

/// The spelling round's own scene: camera, toy detection in finger mode, the x-ray boy's pieces, the tray.
public class SideGamesSpellingTests : EngineTest
{
    GameManager game;
    Camera cam;

    /// <summary>
    /// Every object except those made for a Transform or a SpriteRenderer also gets a
    /// SpriteRenderer, so the alpha and face checks have a renderer to read. GetComponent returns
    /// the Transform every object already has, and otherwise T is added.
    /// </summary>
    static T Make<T>(string name, float x = 0, float y = 0, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0);
        if (typeof(T) != typeof(Transform) && typeof(T) != typeof(SpriteRenderer)) go.AddComponent<SpriteRenderer>();
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }
    static GameObject Sprite(string name, float x = 0, float y = 0, Transform parent = null) { return Make<SpriteRenderer>(name, x, y, parent).gameObject; }
    static Transform At(float x, float y) { return Make<Transform>("target", x, y); }
    /// <summary>
    /// 4410 samples at 44100 Hz mono make a 0.1 s silent clip.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 4410, 1, 44100, false); }

    static FaceControl Face(string name)
    {
        var face = Make<FaceControl>(name);
        face.neutralFace = Sprite(name + "Neutral", 0, 0, face.transform);
        face.sadFace = Sprite(name + "Sad", 0, 0, face.transform);
        face.smileFace = Sprite(name + "Smile", 0, 0, face.transform);
        return face;
    }

    /// <summary>
    /// Five letters at x = 0 to 4; the hint test reads index 2 for pinch's blank and index 4 for
    /// cut's.
    /// </summary>
    static List<Wobbly> Letters(string name, Transform parent)
    {
        var list = new List<Wobbly>();
        for (int i = 0; i < 5; i++) list.Add(Make<Wobbly>(name + i, i, 0, parent));
        return list;
    }

    public SideGamesSpellingTests()
    {
        // The device list the toy detection falls back on (it holds no device here).
        EngineHost.RegisterResource(BRILELORUtils.PPI_LIST_RESOURCES_PATH, new TextAsset("[]"));
        EngineHost.Build(() =>
        {
            cam = Make<Camera>("Main Camera");
            cam.tag = "MainCamera";
            // Size 8 is the zoomed-out size; the tests see 5 when zoomed in and 8 again at the
            // end.
            cam.orthographicSize = 8;
            cam.transform.position = new Vector3(0, 0, -10);
            Make<AudioSource>("AudioManager").gameObject.AddComponent<AudioManager>();
            var rods = Make<BRILELORManager>("BRILELOR");
            rods.rods = new List<BRILELORRod>();
            for (int i = 1; i <= 5; i++) rods.rods.Add(new BRILELORRod(i));
            // The tray reads the current step from the examination controller; a tongue-type one
            // leaves EasyTouch alone and the tray sprite hidden.
            var exam = Make<ExaminationController>("Examination");
            exam.patientType = PatientType.TongueBoy;
            exam.wordWithBlanks = Make<TextMeshPro>("WordWithBlanks");
            exam.examinationSteps.Add(new ExaminationStep());

            game = Make<GameManager>("GameManager");
            game.patient = Face("Patient");
            game.xRayVision = Sprite("XRay");
            game.skull = Sprite("Skull");
            game.skull.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
            game.touchSkull = game.skull.AddComponent<EventBasedCollider>();
            game.hat = Sprite("Hat", 0, 3);
            game.mask = Sprite("Mask");
            game.bruise = Sprite("Bruise");
            FaceControl worm = Face("Worm");
            worm.gameObject.AddComponent<Wobbly>();
            game.worm = worm.gameObject;
            game.wormHeadPivot = Sprite("WormHead", 0, 0, worm.transform);
            game.grass = Make<Grass>("Grass");
            game.grass.herbs = new List<GameObject> { Sprite("Herb1"), Sprite("Herb2") };
            game.word = Make<TextMeshPro>("Word");
            // The tray starts at trayTargetOut, (20, -5), and slides to (0, -5) when the word is
            // offered.
            game.tray = Make<DoctorTray>("Tray", 20, -5);
            DoctorTray tray = game.tray;
            game.tweezer = Make<Tweezer>("Tweezer", 0, 0, tray.transform);
            game.scissors = Make<Scissors>("Scissors", 0, 0, tray.transform);
            game.scissors.scissorLeft = Make<Wobbly>("BladeL", 0, 0, game.scissors.transform);
            game.scissors.scissorRight = Make<Wobbly>("BladeR", 0, 0, game.scissors.transform);
            game.swab = Make<Swab>("Swab", 0, 0, tray.transform);
            game.swab.gameObject.AddComponent<WanderAround>();
            game.swab.dirt = Sprite("Dirt");
            game.swab.swabTip1Dirt = Make<SpriteRenderer>("TipDirt");
            game.swab.dirtRenderer = Make<SpriteRenderer>("DirtLeft");
            game.bandage = Make<Bandage>("Bandage", 0, 0, tray.transform);
            // The four instruments in the order the words use them: pinch, cut, clean, cover.
            tray.instruments = new List<DoctorInstrument> { game.tweezer, game.scissors, game.swab, game.bandage };
            tray.vowelsTray = Sprite("VowelsTray", 0, 10);
            tray.vowelsTrayTargetIn = At(0, 6);
            tray.vowelsTrayTargetOut = At(0, 10);
            tray.shadowOnLeft = Sprite("ShadowL");
            tray.shadowOnTop = Sprite("ShadowT");
            tray.shadowOnTopFingerModeTray = Sprite("ShadowF");
            game.vowelsTray = Make<VowelsTray>("Vowels", 0, 0, tray.vowelsTray.transform);
            game.vowelsTray.vowels = Letters("Vowel", game.vowelsTray.transform);
            game.vowelsTray.fingerModeButtonsController = Make<FingerModeButtonsController>("FingerButtons");
            game.vowelsTray.fingerModeButtonsController.panel = Sprite("FingerPanel");
            game.vowelsTray.fingerModeButtonsController.letters = Letters("Finger", null);
            game.vowelsTray.fingerModeButtonsController.buttonColliders = new Collider2D[0];
            game.vowelsTray.fingerModeButtonsController.lettersTextMeshes = game.vowelsTray.fingerModeButtonsController.letters.ConvertAll(l => l.gameObject.AddComponent<TextMeshPro>()).ToArray();
            // Each moving piece has an out and an in target. The tweezer also has a halfway point,
            // and the bandage has only its final spot.
            game.hatTargetOut = At(0, 9); game.hatTargetIn = At(0, 3);
            game.trayTargetOut = At(20, -5); game.trayTargetIn = At(0, -5);
            game.wordTargetOut = At(0, 12); game.wordTargetIn = At(0, 4);
            game.tweezerTarget = At(1, 1); game.tweezerTargetHalfOut = At(3, 3); game.tweezerTargetOut = At(15, 3);
            game.scissorsTarget = At(0, -1); game.scissorsTargetOut = At(15, -1);
            game.swabTarget = At(-1, 0); game.swabTargetOut = At(-15, 0);
            game.bandageTarget = At(2, 2);
            game.sndStretch = Clip("stretch"); game.sndStretchPop = Clip("pop");
            game.sndWrongAnswer = Clip("wrong"); game.sndPunch = Clip("punch");
        });
    }

    /// Puts n fingers down away from the skull (finger mode: n fingers are rod n), then lifts them.
    static void Rod(int n)
    {
        for (int i = 0; i < n; i++) EngineHost.TouchDown(i, new Vector2(100 + 150 * i, 100));
        EngineHost.Run(0.2f);
        for (int i = 0; i < n; i++) EngineHost.TouchUp(i);
        EngineHost.Run(0.1f);
    }

    /// <summary>
    /// DeltaAngle maps 359 degrees to -1, so any rotation within 1 degree of upright counts as
    /// still.
    /// </summary>
    bool Wobbling(Wobbly w) { return Mathf.Abs(Mathf.DeltaAngle(0, w.transform.eulerAngles.z)) > 1; }

    [Fact]
    public void SkullTouchZoomsInThenTheRodsSpellEachWordAndTheTimerZoomsOutToASmile()
    {
        // Before any touch the patient is sad, the worm neutral, the tray out and the skull
        // invisible.
        EngineHost.Run(0.5f);
        Assert.True(game.patient.sadFace.activeSelf);
        Assert.True(game.worm.GetComponent<FaceControl>().neutralFace.activeSelf);
        Assert.Equal(20f, game.tray.transform.position.x);
        Assert.Equal(0f, game.skull.GetComponent<SpriteRenderer>().color.a);
        // The screen centre hits the skull's 2×2 collider at the origin. Within 2 s the camera
        // zooms to 5 and the skull is opaque; by 5 s the word shows its blank with the next letter
        // in bold, the tray is in and the word sits at y = 4.
        EngineHost.Tap(new Vector2(1024, 768));
        EngineHost.Run(2f);
        Assert.Equal(5f, cam.orthographicSize, 2);
        Assert.Equal(1f, game.skull.GetComponent<SpriteRenderer>().color.a, 2);
        EngineHost.Run(3f);
        Assert.Equal("p_n<b>c</b>h", game.word.text);
        Assert.Equal(0f, game.tray.transform.position.x, 2);
        Assert.Equal(4f, game.word.transform.position.y, 2);

        // Three fingers fill pinch's blank at once. Within 5 s the worm hangs from the tweezer,
        // which has left for x = 15, both stretch sounds have played, and cut is offered.
        Rod(3);
        Assert.Equal("pinch", game.word.text);
        EngineHost.Run(5f);
        Assert.Equal(game.tweezer.transform, game.worm.transform.parent);
        Assert.Equal(15f, game.tweezer.transform.position.x, 2);
        Assert.True(Printed("play stretch") && Printed("play pop"));
        Assert.Equal("c_t", game.word.text);

        Rod(5);
        Assert.Equal("cut", game.word.text);
        EngineHost.Run(7f);
        Assert.True(game.grass.isFullyCut);
        Assert.False(game.scissors.gameObject.activeSelf);
        Assert.Equal("cl__n", game.word.text);

        // Words with two blanks are filled left to right, one rod each.
        Rod(2);
        Assert.Equal("cle_n", game.word.text);
        Rod(1);
        Assert.Equal("clean", game.word.text);
        EngineHost.Run(8f);
        Assert.False(game.swab.gameObject.activeSelf);
        Assert.Equal(1f, game.swab.swabTip1Dirt.color.a, 2);
        Assert.Equal("c_v_r", game.word.text);

        Rod(4);
        Assert.Equal("cov_r", game.word.text);
        Rod(2);
        Assert.Equal("cover", game.word.text);
        // The bandage lands on its target and the word is hidden, but the smile only appears after
        // 5 more seconds, once the camera is back at 8. No wrong sound played over the whole run.
        EngineHost.Run(3f);
        Assert.Equal(new Vector3(2, 2, 0), game.bandage.transform.position);
        Assert.False(game.word.gameObject.activeSelf);
        Assert.False(game.patient.smileFace.activeSelf);
        EngineHost.Run(5f);
        Assert.Equal(8f, cam.orthographicSize, 2);
        Assert.True(game.patient.smileFace.activeSelf);
        Assert.False(Printed("play wrong"));

    }

    [Fact]
    public void TheTimerZoomsInAndTheURodPunchShakesTheSkullThenOffersPinchAgain()
    {
        // Without a tap, the timer alone zooms in within 6 s.
        EngineHost.Run(6f);
        Assert.Equal(5f, cam.orthographicSize, 2);
        // Four fingers leave the word unchanged, while five spell punch, play the punch sound and
        // shake the skull off the origin. After 1 s the wrong sound plays and the word returns
        // without bold, ready for three fingers.
        Rod(4);
        Assert.Equal("p_n<b>c</b>h", game.word.text);
        Rod(5);
        Assert.Equal("punch", game.word.text);
        Assert.True(Printed("play punch"));
        Assert.NotEqual(Vector3.zero, game.skull.transform.position);
        EngineHost.Run(1f);
        Assert.True(Printed("play wrong"));
        Assert.Equal("p_nch", game.word.text);
        Rod(3);
        Assert.Equal("pinch", game.word.text);
    }

    [Fact]
    public void TheThirdWrongRodOrTheHintDelayWobblesTheExpectedLetter()
    {
        // Rods 1 and 2 are wrong but do not yet wobble the expected letter; the third wrong rod
        // (4) does. The right rod 3 stops the wobble and moves on to cut. Then, after 6 s with no
        // input, the letter for cut's blank wobbles as a hint.
        EngineHost.Run(6f);
        Wobbly c = game.vowelsTray.vowels[2];
        Rod(1);
        Assert.True(Printed("play wrong"));
        Rod(2);
        Assert.False(Wobbling(c));
        Rod(4);
        Assert.True(Wobbling(c));
        Rod(3);
        EngineHost.Run(5f);
        Assert.Equal("c_t", game.word.text);
        Assert.False(Wobbling(c));
        Assert.False(Wobbling(game.vowelsTray.vowels[4]));
        EngineHost.Run(6f);
        Assert.True(Wobbling(game.vowelsTray.vowels[4]));
    }
}
