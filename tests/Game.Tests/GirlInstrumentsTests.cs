/*
 * Plays each of the girl's instruments through its examination step, both as a child's drag to
 * success and as automatic play when the child leaves it alone. Most tests compare the same
 * visible results either way. Each test builds a GirlScene with a setup lambda that wires the
 * instrument's objects, targets and tween sequence. It then calls Spell to reach the action,
 * drives either time or touches, and waits with Finishes for the step to end. Checks read object
 * states, positions and the engine's printed "play" lines. The last test chains the three
 * sore-throat steps and follows the examination to the next scene.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// Each girl instrument: the child's drag to success and back to the tray, and automatic play
/// when the child leaves it alone.
public class GirlInstrumentsTests : EngineTest
{
    /// <summary>
    /// Tray matches the tray object and every instrument's start. Mouth (1, 0, 0) lies inside the
    /// flashlight and spray boxes from (0, -1) to (2, 1), and inside the toothbrush box from (-1,
    /// -1) to (3, 1).
    /// </summary>
    static readonly Vector3 Tray = new Vector3(-6, -4, 0);
    static readonly Vector3 Mouth = new Vector3(1, 0, 0);
    static GameObject Go(string name, Vector3 pos, Transform parent = null, bool active = true) { return GirlScene.Go(name, pos, parent, active); }
    /// <summary>
    /// Matches substrings, so "play sfx0" also counts "play sfx0 (loop)".
    /// </summary>
    static int Count(string fragment) { return EngineHost.Printed.Count(l => l.Contains(fragment)); }
    static bool Near(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < 0.01f; }

    /// <summary>
    /// Fails the test unless the spelled step ends within the given time, 8 s by default.
    /// </summary>
    static void Finishes(GirlScene s, float seconds = 8f) { Assert.True(EngineHost.RunUntil(() => s.Advanced, seconds)); }

    static TongueDepressorAction Depressor(GirlScene g)
    {
        // The closed mouth starts shown and the open one hidden, and the depressor test expects
        // them to swap.
        g.girl.soreThroatMouthClosed = Go("MouthClosed", Mouth);
        g.girl.soreThroatMouthOpen = Go("MouthOpen", Mouth, null, false);
        var a = g.girl.tongueDepressorAction = g.Instrument<TongueDepressorAction, TongueDepressor>("Depressor", Tray, InstrumentType.TongueDepressor);
        g.girl.tongueDepressorController = a.instrumentController;
        a.canSkipActionWithSuccess = true;
        a.startTarget = Go("DepressorStart", new Vector3(-2, -1, 0)).transform;
        a.front = Go("Front", Tray + new Vector3(0.5f, 0, 0), a.transform).transform;
        // The first step moves the depressor to Mouth + (-0.5, 0, 0) = (0.5, 0, 0) within 0.5 s.
        // The second step sends FinishAction to the depressor after 3 more seconds.
        a.tweenSequence = GirlSequences.New().Then(1f, a.gameObject, move: a.gameObject, to: Mouth + new Vector3(-0.5f, 0, 0)).Then(3f, a.gameObject, finish: "FinishAction");
        return a;
    }

    internal static GirlScene TongueDepressor(out TongueDepressorAction action, Action<TongueDepressorAction> tweak = null)
    {
        TongueDepressorAction a = null;
        // The tweak runs after the depressor is wired but before Spell, and the action is handed
        // out through the captured local.
        var s = GirlScene.Build(InstrumentType.TongueDepressor, "check", g => { a = Depressor(g); tweak?.Invoke(a); });
        s.Spell();
        // 2.2 s after spelling, the first theory expects the instrument to be waiting for input;
        // the controller tests count their timings from here.
        EngineHost.Run(2.2f);
        action = a;
        return s;
    }

    [Theory, InlineData(false), InlineData(true)]
    public void TongueDepressorOpensTheMouthAndSucceedsAfterTwoSecondsInIt(bool automatic)
    {
        var s = TongueDepressor(out var a);
        Assert.Equal(InstrumentController.State.WaitingForInput, a.instrumentController.state);
        Assert.True(s.girl.soreThroatMouthClosed.activeSelf);
        if (automatic)
        {
            // Left alone for 2.5 more seconds, the depressor is expected to be under its action's
            // control.
            EngineHost.Run(2.5f);
            Assert.Equal(InstrumentController.State.ControlledByAction, a.instrumentController.state);
        }
        else
        {
            // A 1.9 s hold at the tween's mouth point is not enough, but 0.2 s more is, so success
            // comes between 1.9 and 2.1 s in the mouth.
            s.Drag(a.transform.position, Mouth + new Vector3(-0.5f, 0, 0), 1.9f);
            Assert.False(a.actionWasSuccessful);
            s.Hold(a.transform.position, 0.2f);
            Assert.True(a.actionWasSuccessful);
            s.Release();
        }
        Assert.True(s.girl.soreThroatMouthOpen.activeSelf);
        Assert.False(s.girl.soreThroatMouthClosed.activeSelf);
        // The camera is compared to two decimal places, and the later check expects it back at the
        // examination's zoomed-in size 0.5 s after the step ends.
        Assert.Equal(2.25f, s.cam.orthographicSize, 2);
        Finishes(s);
        EngineHost.Run(0.5f);
        Assert.Equal(s.exam.camZoomedInSize, s.cam.orthographicSize, 2);
        Assert.Equal(Tray, a.transform.position);
        Assert.True(Printed("play patientVO"));
    }

    static FlashlightAction Flashlight(GirlScene g)
    {
        var a = g.Instrument<FlashlightAction, Flashlight>("Flashlight", Tray, InstrumentType.Flashlight);
        g.girl.flashlightController = a.instrumentController;
        a.canSkipActionWithSuccess = true;
        // The flashlight box spans (0, -1) to (2, 1), and the mouth point (1, 0) is inside it.
        a.minTarget = Go("BoxMin", new Vector3(0, -1, 0)).transform;
        a.maxTarget = Go("BoxMax", new Vector3(2, 1, 0)).transform;
        a.mouthTarget = Go("FlashMouth", Mouth).transform;
        a.trayTarget = a.instrumentController.trayTarget;
        // The beam, switch and monster all start hidden.
        a.beamObject = Go("Beam", Mouth, null, false);
        a.switchObject = Go("Switch", Mouth, null, false);
        a.soreThroatMonster = Go("Monster", Mouth, null, false);
        a.bugAudioLoop = GirlScene.Clip("bugLoop");
        return a;
    }

    [Theory, InlineData(false), InlineData(true)]
    public void FlashlightInTheBoxShowsTheMonsterAndSucceedsAfterTwoAndAHalfSeconds(bool automatic)
    {
        FlashlightAction a = null;
        var s = GirlScene.Build(InstrumentType.Flashlight, "flashlight", g => a = Flashlight(g));
        s.Spell();
        // Automatic play is given 3.5 s. A drag held 2.4 s at the mouth has not succeeded yet, but
        // 0.2 s more brings success, so the threshold lies between.
        if (automatic)
            EngineHost.Run(3.5f);
        else
        {
            s.Drag(Tray, Mouth, 2.4f);
            Assert.False(a.actionWasSuccessful);
            s.Hold(Mouth, 0.2f);
            Assert.True(a.actionWasSuccessful);
        }
        Assert.True(a.beamObject.activeSelf && a.soreThroatMonster.activeSelf);
        Assert.Equal(a.soreThroatMonster, s.girl.soreThroatLeftEye.lookTarget);
        // A looping clip is printed with a " (loop)" suffix, which this check includes.
        Assert.True(Printed("play bugLoop (loop)"));
        Assert.True(Printed("play sfx0"));
        if (!automatic) s.Release();
        Finishes(s);
        Assert.False(a.beamObject.activeSelf || a.soreThroatMonster.activeSelf);
        // The eye is checked as inactive only after automatic play.
        if (automatic) Assert.False(s.girl.soreThroatLeftEye.isActive);
        Assert.True(Printed("play sfx1"));
        Assert.Equal(Tray, a.transform.position);
    }

    static SprayAction SprayBottle(GirlScene g)
    {
        var a = g.girl.sprayAction = g.Instrument<SprayAction, Spray>("Spray", Tray, InstrumentType.Spray);
        g.girl.sprayController = a.instrumentController;
        a.canSkipActionWithSuccess = true;
        a.sprayTarget = Go("SprayTarget", Mouth).transform;
        a.tip = a.transform;
        a.minSprayTarget = Go("SprayMin", new Vector3(0, -1, 0)).transform;
        a.maxSprayTarget = Go("SprayMax", new Vector3(2, 1, 0)).transform;
        a.sprayParticles = Go("SprayParticles", Mouth).AddComponent<ParticleSystem>();
        a.sprayBottleNotPressed = Go("BottleUp", Tray, a.transform);
        // The pressed bottle starts hidden under the spray, and the unpressed one starts shown.
        a.sprayBottlePressed = Go("BottleDown", Tray, a.transform, false);
        a.mouthOpen = Go("MouthOpen", Mouth);
        a.mouthOpenAllBetter = Go("MouthAllBetter", Mouth, null, false);
        a.mouthHappy = Go("MouthHappy", Mouth, null, false);
        a.sparkleAnimator = Go("Sparkles", Mouth).AddComponent<ObjectFrameAnimator>();
        // Two sparkle frames at 0.1 s each.
        a.sparkleAnimator.frames = new System.Collections.Generic.List<GameObject> { Go("Sparkle0", Mouth), Go("Sparkle1", Mouth) };
        a.sparkleAnimator.timePerFrame = 0.1f;
        return a;
    }

    [Theory, InlineData(false), InlineData(true)]
    public void SprayInTheBoxPressesTheBottleAndAfterThreeSecondsTheMouthIsAllBetter(bool automatic)
    {
        SprayAction a = null;
        var s = GirlScene.Build(InstrumentType.Spray, "spray", g => a = SprayBottle(g));
        s.Spell();
        // Both paths are checked at the same point: the bottle is pressed and the spray is
        // emitting. After 2.5 more seconds the mouth is all better, roughly three seconds into
        // spraying.
        if (automatic)
            EngineHost.Run(3.5f);
        else
            s.Drag(Tray, Mouth, 1f);
        Assert.True(a.sprayBottlePressed.activeSelf);
        Assert.False(a.sprayBottleNotPressed.activeSelf);
        Assert.True(a.sprayParticles.isPlaying && a.sprayParticles.enableEmission);
        Assert.False(a.mouthOpenAllBetter.activeSelf);
        EngineHost.Run(2.5f);
        Assert.True(a.mouthOpenAllBetter.activeSelf);
        Assert.False(a.mouthOpen.activeSelf);
        Assert.True(a.sparkleAnimator.frames.Any(f => f.activeSelf));
        if (!automatic) s.Release();
        Finishes(s);
        Assert.True(a.sprayBottleNotPressed.activeSelf);
        Assert.False(a.sprayParticles.enableEmission);
        Assert.Equal(Tray, a.transform.position);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void BloodPressureCuffPumpsOnTapsOrByItselfAndReturnsToTheTray(bool automatic)
    {
        BloodPressureController bp = null;
        var s = GirlScene.Build(InstrumentType.BloodPressureCuff, "bloodPressure", g =>
        {
            // The cuff has no InstrumentController; BloodPressureController drives it, and Kind
            // still registers it on the tray.
            var cuff = g.girl.bloodPressureCuff = GirlScene.Touchable("Cuff", Tray);
            g.Kind<BloodPressureCuff>(cuff, InstrumentType.BloodPressureCuff);
            bp = g.girl.bloodPressureController = cuff.AddComponent<BloodPressureController>();
            bp.strap = Go("Strap", Tray, cuff.transform);
            bp.cuffInflateClip = GirlScene.Clip("inflate");
            bp.cuffDeflateClip = GirlScene.Clip("deflate");
            bp.bloodPressureDial = Go("Dial", new Vector3(5, -2, 0)).AddComponent<RadialDial>();
            g.girl.bloodPressurePump = Go("Pump", new Vector3(4, -2, 0));
            g.girl.bloodPressureDial = bp.bloodPressureDial;
            g.girl.feverArm = Go("Arm", new Vector3(3, -3, 0));
        });
        s.Spell();
        // Two seconds after spelling, the cuff is expected on the arm at (3.8, -3.67) within 0.01.
        EngineHost.Run(2f);
        Vector3 cuffOnArm = bp.transform.position;
        Assert.True(Near(new Vector3(3.8f, -3.67f, 0), cuffOnArm));
        if (automatic)
        {
            // Left alone, the cuff has played no pump sound by 1.9 s and exactly one by 2.4 s.
            EngineHost.Run(1.9f);
            Assert.Equal(0, Count("play sfx0"));
            EngineHost.Run(0.5f);
            Assert.Equal(1, Count("play sfx0"));
        }
        else
        {
            // Seven taps on the cuff, 1.1 s apart, give six pump sounds and a dial target of 360 +
            // 290.
            for (int i = 0; i < 7; i++) { EngineHost.Tap(s.Screen(cuffOnArm)); EngineHost.Run(1.1f); }
            Assert.Equal(6, Count("play sfx0"));
            Assert.Equal(360 + 290f, s.girl.bloodPressureDial.target);
            Assert.True(bp.strap.transform.localScale.x > 1.1f);
            Assert.True(Printed("play inflate") && Printed("play deflate"));
        }
        Finishes(s, 12f);
        // Automatic play ends with three pump sounds and the dial at 360 + 170.
        Assert.Equal(automatic ? 3 : 6, Count("play sfx0"));
        if (automatic) Assert.Equal(360 + 170f, s.girl.bloodPressureDial.target);
        Assert.True(Near(Tray, bp.transform.position));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ThermometerReadsTheFeverInTheMouthAndLaterTheAllBetterReading(bool allBetter)
    {
        ThermometerAction a = null;
        var s = GirlScene.Build(InstrumentType.Thermometer, "thermometer", g =>
        {
            a = g.girl.thermometerAction = g.Instrument<ThermometerAction, Thermometer>("Thermometer", Tray, InstrumentType.Thermometer);
            g.girl.thermometer = a.gameObject;
            g.girl.thermometerController = a.instrumentController;
            a.mouthTarget = g.girl.thermometerTarget = Go("ThermoTarget", Mouth).transform;
            g.girl.thermometerMiddleTarget = Go("ThermoMiddle", new Vector3(-2, 0, 0)).transform;
            g.girl.thermometerMouth = Go("ThermoMouth", Mouth, null, false);
            g.girl.feverMouthSad = Go("SadMouth", Mouth);
            g.girl.feverMouthHappy = Go("HappyMouth", Mouth, null, false);
            g.girl.thermometerMercury = Go("Mercury", Tray, a.transform);
            g.girl.thermometerRings = Go("Rings", Mouth).AddComponent<ThermometerRings>();
            g.girl.thermometerRings.ringPrefab = EngineHost.MakeAsset(new GameObject("Ring"));
            // The fever reading is played through a single thermometer step.
            if (!allBetter) return;
            // As in the fever examination, other steps come first, and the all-better reading is a
            // later thermometer step.
            var none = new System.Collections.Generic.List<GameObject>();
            // After this insert and the extra Step, the list is a camera step, the thermometer
            // step made in Build, and a second thermometer step. The empty list is shared between
            // the inserted step's enable and disable lists.
            g.exam.examinationSteps.Insert(0, new ExaminationStep { type = ExaminationStepType.CamMoveOrZoom, gameObjectsToEnable = none, gameObjectsToDisable = none, aeGameObjectsToDisable = new System.Collections.Generic.List<string>() });
            g.Step(InstrumentType.Thermometer, "thermometer");
        });
        if (allBetter)
        {
            // The first thermometer step is spelled and played through for up to 15 s, so the next
            // Spell targets the later all-better step.
            s.Spell();
            Finishes(s, 15f);
        }
        s.Spell();
        // The all-better reading is left to automatic play for 2.1 s. The fever reading is dragged
        // without a hold to Mouth + (0.5, 0, 0) = (1.5, 0, 0). In both cases the controller is
        // Finished before any release.
        if (allBetter)
            EngineHost.Run(2.1f);
        else
            s.Drag(Tray, Mouth + new Vector3(0.5f, 0, 0));
        Assert.Equal(InstrumentController.State.Finished, a.instrumentController.state);
        if (!allBetter) s.Release();
        EngineHost.Run(4f);
        Assert.True(s.girl.thermometerMouth.activeSelf);
        Assert.True(Near(s.girl.thermometerTarget.position, a.transform.position));
        // The mercury's local x is compared to three decimal places: 0.65 for the fever and 0.25
        // when all better.
        Assert.Equal(allBetter ? 0.25f : 0.65f, s.girl.thermometerMercury.transform.localPosition.x, 3);
        // The tolerance of 1.5 accepts 2 to 4 rings for the fever reading and 0 or 1 when all
        // better.
        Assert.Equal(allBetter ? 0 : 3, s.girl.thermometerRings.transform.childCount, 1.5);
        Finishes(s);
        Assert.False(s.girl.thermometerMouth.activeSelf);
        Assert.True(allBetter ? s.girl.feverMouthHappy.activeSelf : s.girl.feverMouthSad.activeSelf);
        // After the fever reading the thermometer ends parented to the tray at local zero. After
        // the all-better reading it ends back near Tray.
        Assert.True(allBetter ? Near(Tray, a.transform.position) : a.transform.parent == s.tray.transform && Near(Vector3.zero, a.transform.localPosition));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void SpongeDabbedOnTheForeheadForTwoSecondsStopsTheSweat(bool automatic)
    {
        SpongeAction a = null;
        Vector3 forehead = new Vector3(1, 2, 0);
        var s = GirlScene.Build(InstrumentType.Sponge, "sponge", g =>
        {
            a = g.Instrument<SpongeAction, Sponge>("Sponge", Tray, InstrumentType.Sponge);
            g.girl.spongeController = a.instrumentController;
            a.canSkipActionWithSuccess = true;
            a.foreheadTarget = Go("Forehead", forehead).transform;
            a.dabAudio = GirlScene.Clip("dab");
            a.sweatEmitter = g.girl.sweatEmitter = Go("Sweat", forehead).AddComponent<SweatEmitter>();
            // Sweat emits from the start, so drops exist as children even before spelling.
            a.sweatEmitter.shouldEmit = true;
            a.sweatEmitter.sweatPrefab1 = a.sweatEmitter.sweatPrefab2 = a.sweatEmitter.sweatPrefab3 = EngineHost.MakeAsset(new GameObject("SweatDrop"));
            // The sponge reaches the forehead within 0.5 s, and FinishAction is sent 3 s after the
            // second step starts.
            a.tweenSequence = GirlSequences.New().Then(1f, a.gameObject, move: a.gameObject, to: forehead).Then(3f, a.gameObject, finish: "FinishAction");
        });
        EngineHost.Run(1f);
        Assert.True(s.girl.sweatEmitter.transform.childCount > 0);
        s.Spell();
        // The drag ends at forehead + (2.2, 0, 0) = (3.2, 2, 0) and holds 1.5 s there.
        if (automatic)
            EngineHost.Run(3f);
        else
            s.Drag(Tray, forehead + new Vector3(2.2f, 0, 0), 1.5f);
        Assert.True(Printed("play dab (loop)"));
        Assert.True(a.sweatEmitter.shouldEmit);
        // Sweat is still on at this check. It is expected off 0.7 s later after the drag, or 1.5 s
        // later in automatic play.
        EngineHost.Run(automatic ? 1.5f : 0.7f);
        Assert.False(a.sweatEmitter.shouldEmit);
        Assert.True(a.actionWasSuccessful);
        if (!automatic) s.Release();
        Finishes(s);
        // In automatic play the sponge stays at the forehead; a dragged sponge returns to the
        // tray.
        Assert.Equal(automatic ? forehead : Tray, a.transform.position);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void MedicineFillsTheSpoonAndAtTheMouthTheIrritationFades(bool automatic)
    {
        SpoonAction a = null;
        var s = GirlScene.Build(InstrumentType.Medicine, "medicine", g =>
        {
            a = g.girl.spoonAction = g.Instrument<SpoonAction, Medicine>("Spoon", Tray, InstrumentType.Medicine);
            g.girl.spoonController = a.instrumentController;
            g.girl.medicineSpoon = a.gameObject;
            g.girl.medicineSpoonLiquid = Go("Liquid", Tray, a.transform);
            // The spoon's liquid starts at zero scale, and 4.8 s after spelling it is expected
            // full.
            g.girl.medicineSpoonLiquid.transform.localScale = Vector3.zero;
            g.girl.medicineBottle = Go("Bottle", new Vector3(-5, -4, 0));
            g.girl.medicineShadow = Go("BottleShadow", new Vector3(-5, -4, 0));
            g.girl.medicineBottle.AddComponent<SpriteRenderer>();
            g.girl.medicineShadow.AddComponent<SpriteRenderer>();
            a.mouthTarget = g.girl.spoonTarget = Go("SpoonTarget", Mouth).transform;
            g.girl.spoonMiddleTarget = Go("SpoonMiddle", new Vector3(-2, 0, 0)).transform;
            g.girl.spoonMouth = Go("SpoonMouth", Mouth, null, false);
            g.girl.feverMouthSad = Go("SadMouth", Mouth);
            g.girl.feverMouthHappy = Go("HappyMouth", Mouth, null, false);
            g.girl.feverIrritatedEyes = Go("IrritatedEyes", new Vector3(1, 1, 0));
            g.girl.feverIrritatedEyes.AddComponent<SpriteRenderer>();
        });
        s.Spell();
        EngineHost.Run(4.8f);
        Assert.Equal(Vector3.one, s.girl.medicineSpoonLiquid.transform.localScale);
        if (automatic)
            EngineHost.Run(2.1f);
        else
        {
            // The spoon is dropped at Mouth + (0.5, 0, 0) and released with no hold.
            s.Drag(Tray, Mouth + new Vector3(0.5f, 0, 0));
            s.Release();
        }
        Assert.Equal(InstrumentController.State.Finished, a.instrumentController.state);
        EngineHost.Run(2.2f);
        Assert.True(s.girl.spoonMouth.activeSelf);
        Assert.Equal(Vector3.zero, s.girl.medicineSpoonLiquid.transform.localScale);
        Finishes(s);
        // The irritated eyes fade to an alpha below 0.05 by the end of the step.
        Assert.True(s.girl.feverIrritatedEyes.GetComponent<SpriteRenderer>().color.a < 0.05f);
        Assert.True(s.girl.feverMouthHappy.activeSelf);
        Assert.False(s.girl.spoonMouth.activeSelf);
        Assert.True(Near(Tray, a.transform.position));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void MirrorTiltsByItsSideShowsTheReflectionAndSucceedsAtTheOpenMouth(bool automatic)
    {
        MirrorAction a = null;
        MirrorAnimator reflection = null;
        var s = GirlScene.Build(InstrumentType.Mirror, "mirror", g =>
        {
            // The mirror's kind is the base DoctorInstrument.
            a = g.girl.mirrorAction = g.Instrument<MirrorAction, DoctorInstrument>("Mirror", Tray, InstrumentType.Mirror);
            g.girl.mirrorController = a.instrumentController;
            a.canSkipActionWithSuccess = true;
            a.touchScaler = a.instrumentController.touchScaler;
            a.startTarget = Go("MirrorStart", new Vector3(-2, -1, 0)).transform;
            a.rotateTarget = a.audioTarget = Go("MirrorPivot", Mouth).transform;
            a.closedMouth = Go("DonutMouthClosed", Mouth);
            a.openMouth = Go("DonutMouthOpen", Mouth, null, false);
            a.sprites = new SpriteRenderer[0];
            a.audioClips = new[] { GirlScene.Clip("mirrorSound") };
            a.tweenSequence = GirlSequences.New().Then(1f, a.gameObject, move: a.gameObject, to: Mouth).Then(3f, a.gameObject, finish: "FinishAction");
            reflection = a.gameObject.AddComponent<MirrorAnimator>();
            reflection.minTarget = Go("ReflectionMin", new Vector3(-1, 0, 0)).transform;
            reflection.maxTarget = Go("ReflectionMax", new Vector3(3, 0, 0)).transform;
            // Eight reflection frames start hidden, and the reflection span runs along x from -1
            // to 3.
            reflection.frames = Enumerable.Range(0, 8).Select(i => Go("Reflection" + i, Mouth, null, false)).ToList();
        });
        s.Spell();
        // 2.2 s after spelling, the donut mouth is open and the mirror waits at its start target
        // (-2, -1, 0).
        EngineHost.Run(2.2f);
        Assert.True(a.openMouth.activeSelf && !a.closedMouth.activeSelf);
        Assert.Equal(new Vector3(-2, -1, 0), a.transform.position);
        if (automatic)
        {
            EngineHost.Run(3f);
            Assert.Equal(InstrumentController.State.ControlledByAction, a.instrumentController.state);
        }
        else
        {
            // After 0.6 s at (-0.5, 0, 0), the mirror is expected tilted to 340 degrees (to one
            // decimal) with reflection frame 7 shown.
            s.Drag(a.transform.position, new Vector3(-0.5f, 0, 0), 0.6f);
            Assert.Equal(340f, a.transform.localEulerAngles.z, 1);
            Assert.True(reflection.frames[7].activeSelf);
            s.MoveTo(new Vector3(-0.5f, 0, 0), Mouth);
            // At the mouth the tilt is back to 0. There is no success after 1.8 s there, but
            // success by 2.3 s.
            s.Hold(Mouth, 1.6f);
            Assert.Equal(0f, a.transform.localEulerAngles.z, 1);
            Assert.False(a.actionWasSuccessful);
            s.Hold(Mouth, 0.5f);
            Assert.True(a.actionWasSuccessful);
            s.Release();
        }
        // With the mirror at the mouth point, x = 1, exactly one frame shows, and it is frame 4.
        Assert.True(reflection.frames[4].activeSelf);
        Assert.Equal(1, reflection.frames.Count(f => f.activeSelf));
        Assert.True(Printed("play mirrorSound"));
        if (automatic)
        {
            // Finished by its own action, the mirror keeps the eyes on it until the step ends.
            Assert.True(EngineHost.RunUntil(() => a.instrumentController.state == InstrumentController.State.Finished, 6f));
            // One second after finishing, the donut eye is still active.
            EngineHost.Run(1f);
            Assert.True(s.girl.donutLeftEye.isActive);
        }
        Finishes(s);
        // Automatic play leaves the mirror at the mouth, while a drag ends with it back on the
        // tray.
        Assert.Equal(automatic ? Mouth : Tray, a.transform.position);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void DentalPickMovingDownAtEachGunkDropsItAndAllGoneSucceeds(bool automatic)
    {
        DentalPickAction a = null;
        // Each gunk gets a top target 1 above it and a bottom target 0.3 below it.
        Vector3[] gunk = { new Vector3(0, 0.5f, 0), new Vector3(1.5f, -0.5f, 0) };
        var s = GirlScene.Build(InstrumentType.DentalPick, "dentalPick", g =>
        {
            a = g.Instrument<DentalPickAction, DoctorInstrument>("DentalPick", Tray, InstrumentType.DentalPick);
            g.girl.dentalPickController = a.instrumentController;
            a.canSkipActionWithSuccess = true;
            a.gunkInfoList = gunk.Select((p, i) => new DentalPickAction.GunkInfo
            {
                gunkObject = Go("Gunk" + i, p),
                topTarget = Go("GunkTop" + i, p + Vector3.up).transform,
                bottomTarget = Go("GunkBottom" + i, p + Vector3.down * 0.3f).transform,
            }).ToList();
        });
        s.Spell();
        // In the drag path, coming down onto gunk 0 from above picks it. Reaching gunk 1 sideways
        // from its left does not; only going up and back down onto it does.
        if (automatic)
            EngineHost.Run(3.4f);
        else
        {
            s.Drag(Tray, gunk[0] + Vector3.up);
            s.MoveTo(gunk[0] + Vector3.up, gunk[0]);
            Assert.True(a.gunkInfoList[0].hasBeenPicked);
            s.MoveTo(gunk[0], gunk[1] + Vector3.left * 0.3f);
            s.MoveTo(gunk[1] + Vector3.left * 0.3f, gunk[1]);
            Assert.False(a.gunkInfoList[1].hasBeenPicked);
            s.MoveTo(gunk[1], gunk[1] + Vector3.up);
            s.MoveTo(gunk[1] + Vector3.up, gunk[1]);
            // One more frame passes before success is read after the last pick.
            EngineHost.Step();
            Assert.True(a.actionWasSuccessful);
            s.Release();
        }
        Assert.True(a.gunkInfoList.All(i => i.hasBeenPicked));
        Assert.True(Printed("play sfx"));
        Finishes(s);
        // Picked gunk is expected to have fallen below y = -3.
        Assert.True(a.gunkInfoList.All(i => i.gunkObject.transform.position.y < -3));
        Assert.Equal(Tray, a.transform.position);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ToothbrushFoamsByQuadrantAndFourInEachCleansTheMouth(bool automatic)
    {
        ToothbrushAction a = null;
        var s = GirlScene.Build(InstrumentType.Toothbrush, "toothbrush", g =>
        {
            a = g.Instrument<ToothbrushAction, DoctorInstrument>("Toothbrush", Tray, InstrumentType.Toothbrush);
            g.girl.toothbrushController = a.instrumentController;
            a.canSkipActionWithSuccess = true;
            a.minBrushTarget = Go("BrushMin", new Vector3(-1, -1, 0)).transform;
            a.maxBrushTarget = Go("BrushMax", new Vector3(3, 1, 0)).transform;
            var brushing = a.toothBrushing = Go("BrushHead", Tray, a.transform).AddComponent<ToothBrushing>();
            brushing.tip = brushing.transform;
            brushing.leftTarget = Go("BrushLeft", Tray + Vector3.left, a.transform).transform;
            brushing.middleTarget = Go("BrushMiddle", Tray, a.transform).transform;
            brushing.rightTarget = Go("BrushRight", Tray + Vector3.right, a.transform).transform;
            brushing.mouthCenter = Go("MouthCenter", Mouth).transform;
            brushing.bubblePrefab = EngineHost.MakeAsset(new GameObject("Bubble")).AddComponent<Suds>().gameObject;
            a.dirtyMouth = Go("DirtyMouth", Mouth);
            a.cleanMouth = Go("CleanMouth", Mouth, null, false);
            a.rottenTooth = Go("RottenTooth", Mouth, null, false);
            // The brush reaches (1, 0.3, 0) within 0.5 s. BrushOn and BrushOff go to the brush
            // head at the start and end of a 3 s step, and FinishAction follows 0.5 s later.
            a.tweenSequence = GirlSequences.New().Then(1f, a.gameObject, move: a.gameObject, to: Mouth + new Vector3(0, 0.3f, 0))
                .Then(3f, brushing.gameObject, "BrushOn", "BrushOff").Then(0.5f, a.gameObject, finish: "FinishAction");
        });
        s.Spell();
        if (automatic)
        {
            EngineHost.Run(4f);
            Assert.True(Printed("play sfx0 (loop)"));
        }
        else
        {
            s.Press(Tray);
            Vector3 at = Tray;
            // The four points are the upper left, upper right, lower left and lower right around
            // Mouth (1, 0). Each is reached in 0.05 s (3 frames) and held 0.55 s, and success is
            // expected only after the fourth.
            foreach (Vector3 q in new[] { new Vector3(0.5f, 0.5f, 0), new Vector3(1.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(1.5f, -0.5f, 0) })
            {
                Assert.False(a.actionWasSuccessful);
                s.MoveTo(at, q, 0.05f);
                s.Hold(q, 0.55f);
                at = q;
            }
            Assert.True(a.actionWasSuccessful);
            Assert.True(Printed("play sfx0 (loop)"));
            // The mouth is still dirty while the brush is held; the clean mouth and the rotten
            // tooth show only after the step ends.
            Assert.False(a.cleanMouth.activeSelf);
            s.Release();
        }
        // At least four bubbles must have been made by this point.
        Assert.True(a.toothBrushing.totalNumberOfBubbles >= 4);
        Finishes(s);
        Assert.True(a.cleanMouth.activeSelf && a.rottenTooth.activeSelf);
        Assert.False(a.dirtyMouth.activeSelf);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void NeedleAtTheTargetWaitsForATapOrOneAndAHalfSecondsThenInjects(bool tapped)
    {
        NeedleAction a = null;
        Vector3 target = new Vector3(1, -1, 0);
        var s = GirlScene.Build(InstrumentType.Needle, "needle", g =>
        {
            a = g.Instrument<NeedleAction, DoctorInstrument>("Needle", Tray, InstrumentType.Needle);
            g.girl.needleController = a.instrumentController;
            a.needleTarget = Go("NeedleTarget", target).transform;
            // The needle moves to target + (0.2, 0, 0) within 0.5 s and sends WaitForInjection at
            // 1 s. The inject sequence sends FinishAction 1 s after it starts.
            a.tweenSequence = GirlSequences.New().Then(1f, a.gameObject, finish: "WaitForInjection", move: a.gameObject, to: target + Vector3.right * 0.2f);
            a.injectTweenSequence = GirlSequences.New().Then(1f, a.gameObject, finish: "FinishAction");
            // The pad at (4, 3) sits on the touch layer, and tapping it is the child's go-ahead to
            // inject.
            GirlScene.Touchable("NeedlePad", new Vector3(4, 3, 0)).AddComponent<NeedleTouchPad>().needleAction = a;
        });
        s.Spell();
        if (tapped)
        {
            // Dropped 0.3 left of the target, the needle is taken over by its action with dragging
            // off, and it waits untouched for the tap.
            s.Drag(Tray, target + Vector3.left * 0.3f);
            Assert.Equal(InstrumentController.State.ControlledByAction, a.instrumentController.state);
            Assert.False(a.instrumentController.dragging.canDrag);
            s.Release();
            EngineHost.Run(1.2f);
            Assert.False(Printed("play patientVO"));
            EngineHost.Tap(s.Screen(new Vector3(4, 3, 0)));
        }
        else
        {
            // Without a tap there is no patient voice at 4.3 s after spelling, but there is one by
            // 4.6 s.
            EngineHost.Run(4.3f);
            Assert.False(Printed("play patientVO"));
            EngineHost.Run(0.3f);
        }
        Assert.True(Printed("play patientVO"));
        Assert.True(Printed("play sfx"));
        Finishes(s);
        Assert.True(Printed("play patientDoneVO"));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ToothExtractorTakesTheToothOutAndBackToTheTray(bool automatic)
    {
        ToothExtractorAction a = null;
        GameObject tooth = null;
        Vector3 target = new Vector3(1, -1, 0);
        var s = GirlScene.Build(InstrumentType.ToothExtractor, "toothExtractor", g =>
        {
            a = g.Instrument<ToothExtractorAction, DoctorInstrument>("Extractor", Tray, InstrumentType.ToothExtractor);
            g.girl.toothExtractorController = a.instrumentController;
            a.extractionTarget = Go("ExtractionTarget", target).transform;
            // The tooth starts 0.2 below the extraction target.
            tooth = Go("RottenTooth", target + Vector3.down * 0.2f);
            var events = Go("ExtractionEvents", Vector3.zero).AddComponent<ToothExtractionEvents>();
            events.rottenTooth = tooth;
            events.tool = a.gameObject;
            events.toothRenderer = tooth.AddComponent<SpriteRenderer>();
            // The tool reaches the target within 0.3 s, and AttachToothToTool goes to the events
            // object at 0.6 s. The next step sends PlayAudio at its start, lifts the tool to
            // target + (0, 2, 0) within 0.5 s, and sends FinishAction at 1 s.
            a.tweenSequence = GirlSequences.New().Then(0.6f, events.gameObject, finish: "AttachToothToTool", move: a.gameObject, to: target)
                .Then(1f, a.gameObject, "PlayAudio", "FinishAction", a.gameObject, target + Vector3.up * 2);
        });
        s.Spell();
        if (automatic)
            EngineHost.Run(2.2f);
        else
        {
            s.Drag(Tray, target + Vector3.left * 0.3f);
            s.Release();
        }
        Assert.Equal(InstrumentController.State.ControlledByAction, a.instrumentController.state);
        EngineHost.Run(1.8f);
        Assert.Equal(a.transform, tooth.transform.parent);
        // The tool at target + (0, 2, 0) carries the tooth 0.2 below it, which puts the tooth at
        // target + (0, 1.8, 0).
        Assert.True(Near(target + Vector3.up * 1.8f, tooth.transform.position));
        Assert.True(a.actionWasSuccessful);
        Assert.True(Printed("play sfx"));
        Finishes(s);
        Assert.Equal(Tray, a.transform.position);
        // Back on the tray, the tooth is still 0.2 below the tool.
        Assert.True(Near(Tray + Vector3.down * 0.2f, tooth.transform.position));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void IcePackNearTheJumpingBugsFreezesThem(bool automatic)
    {
        IcePackAction a = null;
        BugController bugs = null;
        Vector3 centre = new Vector3(2, 2, 0);
        var s = GirlScene.Build(InstrumentType.IcePack, "icePack", g =>
        {
            a = g.Instrument<IcePackAction, DoctorInstrument>("IcePack", Tray, InstrumentType.IcePack);
            g.girl.icePackController = a.instrumentController;
            a.canSkipActionWithSuccess = true;
            a.touchScaler = a.instrumentController.touchScaler;
            a.centerOfBugs = a.audioTarget = Go("BugCentre", centre).transform;
            // The bugs start hidden and appear only through the step's gameObjectsToEnable.
            bugs = a.bugController = Go("Bugs", centre, null, false).AddComponent<BugController>();
            g.step.gameObjectsToEnable.Add(bugs.gameObject);
            Bug[] four = Enumerable.Range(0, 4).Select(i =>
            {
                var bug = Go("Bug" + i, centre, bugs.transform, false).AddComponent<Bug>();
                bug.leftEye = bug.rightEye = bug.gameObject.AddComponent<EyeMovement>();
                bug.leftEye.pupil = Go("BugPupil" + i, centre, bug.transform).transform;
                bug.leftEye.blinking = new EyeMovement.Blinking();
                bug.characterAnimation = bug.gameObject.AddComponent<Animation>();
                // Bug i jumps to centre + (i - 2, 0, 0) and centre + (i - 1, 0, 0), and freezes at
                // centre + (0.2 * i, 0, 0).
                bug.jumpTarget1 = Go("Jump1" + i, centre + new Vector3(i - 2, 0, 0)).transform;
                bug.jumpTarget2 = Go("Jump2" + i, centre + new Vector3(i - 1, 0, 0)).transform;
                bug.freezeTarget = Go("Freeze" + i, centre + new Vector3(i * 0.2f, 0, 0)).transform;
                bug.iceCube = Go("Ice" + i, centre, bug.transform, false);
                bug.jumpUpClip = bug.jumpClip2 = bug.jumpClip3 = GirlScene.Clip("bugJump");
                bug.textureSwapper = bug.gameObject.AddComponent<TextureSwapFromBonePosition>();
                bug.textureSwapper.rendererToChange = bug.gameObject.AddComponent<MeshRenderer>();
                bug.textureSwapper.bone = Go("BugBone" + i, centre, bug.transform).transform;
                bug.textureSwapper.textures = new System.Collections.Generic.List<Texture> { new Texture2D(1, 1), new Texture2D(1, 1) };
                return bug;
            }).ToArray();
            bugs.bugA = four[0]; bugs.bugB = four[1]; bugs.bugC = four[2]; bugs.bugD = four[3];
            // MoveToFreezePositions is sent at the start while the pack moves to the centre in 0.5
            // s. FreezeBugs starts the 2.5 s step, and the last step sends PlayAudio at its start
            // and FinishAction after 0.5 s.
            a.tweenSequence = GirlSequences.New().Then(1f, bugs.gameObject, "MoveToFreezePositions", move: a.gameObject, to: centre)
                .Then(2.5f, bugs.gameObject, "FreezeBugs").Then(0.5f, a.gameObject, "PlayAudio", "FinishAction");
        });
        s.Spell();
        // 0.6 s after spelling all four bugs are shown, and bug A has moved 0.5 s later.
        EngineHost.Run(0.6f);
        Bug[] all = { bugs.bugA, bugs.bugB, bugs.bugC, bugs.bugD };
        Assert.True(all.All(b => b.gameObject.activeSelf));
        Vector3 before = bugs.bugA.transform.position;
        EngineHost.Run(0.5f);
        Assert.NotEqual(before, bugs.bugA.transform.position);
        int jumps = Count("play bugJump");
        // Moving the bone is expected to switch the renderer to texture 1 within two frames.
        bugs.bugA.textureSwapper.bone.localPosition = new Vector3(0, 0, 1.5f);
        EngineHost.Run(2 / 60f);
        Assert.Equal(bugs.bugA.textureSwapper.textures[1], bugs.bugA.textureSwapper.rendererToChange.material.mainTexture);
        Assert.True(Count("play bugJump") > jumps);
        // A drag to one unit left of the centre succeeds at once, with no hold.
        if (automatic)
            EngineHost.Run(4.5f);
        else
        {
            s.Drag(Tray, centre + Vector3.left);
            Assert.True(a.actionWasSuccessful);
            s.Release();
        }
        Assert.True(all.All(b => b.iceCube.activeSelf));
        Finishes(s);
        // Each bug ends at its own freeze target.
        Assert.True(all.All(b => Near(b.freezeTarget.position, b.transform.position)));
    }

    static GirlScene Hair(string step, InstrumentType type, Action<GirlScene> setup)
    {
        // The examination is renamed before the caller's setup runs.
        return GirlScene.Build(type, step, g => { g.exam.displayName = "examinationGirlHairProblem"; setup(g); });
    }

    [Theory, InlineData(false), InlineData(true)]
    public void VacuumSucksUpEachBugItIsDraggedOverAndFinishesWhenAllAreGone(bool automatic)
    {
        Vacuum v = null;
        TMPro.TextMeshPro letter = null;
        Vector3[] at = { new Vector3(0, 0, 0), new Vector3(2, -2, 0) };
        var s = Hair("vacuum", InstrumentType.None, g =>
        {
            // The vacuum starts hidden at its pulled position (8, 1). It is enabled by the step
            // and has no instrument kind, since its type is None.
            var go = GirlScene.Touchable("Vacuum", new Vector3(8, 1, 0), false);
            v = g.girl.vacuum = go.AddComponent<Vacuum>();
            v.dragging = go.AddComponent<Dragging>();
            v.pulledPosition = Go("VacuumOut", new Vector3(8, 1, 0)).transform;
            v.pushedPosition = Go("VacuumIn", new Vector3(4, 1, 0)).transform;
            v.bugs = at.Select((p, i) => new Vacuum.BugInfo { bugObject = Go("HairBug" + i, p) }).ToList();
            g.step.gameObjectsToEnable.Add(go);
            letter = Go("VacuumLetter", Vector3.zero).AddComponent<TMPro.TextMeshPro>();
            // The letter is "u", and after spelling its colour is expected to equal
            // VowelsConstants.ColorFromToyId(5).
            letter.text = "u";
            letter.gameObject.AddComponent<VacuumVowel>();
        });
        s.Spell();
        Assert.True(Printed("play sfx3"));
        Assert.Equal(VowelsConstants.ColorFromToyId(5), letter.color);
        Assert.Equal(new Vector3(4, 1, 0), v.transform.position);
        Assert.True(Printed("play sfx0 (loop)"));
        if (automatic)
        {
            // Left alone, the vacuum is still waiting at 1.9 s. By 3.0 s it has grabbed only the
            // first bug.
            EngineHost.Run(1.9f);
            Assert.Equal(Vacuum.State.WaitingForInput, v.state);
            EngineHost.Run(1.1f);
            Assert.True(v.bugs[0].hasBeenGrabbed && !v.bugs[1].hasBeenGrabbed);
        }
        else
        {
            // Each bug is grabbed by holding 0.5 s at 0.7 above it.
            s.Drag(v.transform.position, at[0] + Vector3.up * 0.7f, 0.5f);
            Assert.True(v.bugs[0].hasBeenGrabbed && !v.bugs[1].hasBeenGrabbed);
            s.MoveTo(at[0] + Vector3.up * 0.7f, at[1] + Vector3.up * 0.7f);
            s.Hold(at[1] + Vector3.up * 0.7f, 0.5f);
            Assert.True(v.bugs[1].hasBeenGrabbed);
            s.Release();
        }
        Assert.True(Printed("play patientVO") && Printed("play sfx1"));
        Finishes(s);
        // Every grabbed bug ends at the pulled position (8, 1), where the vacuum also returns.
        Assert.True(v.bugs.All(b => Near(new Vector3(8, 1, 0), b.bugObject.transform.position)));
        Assert.True(Printed("play sfx2") && Printed("play sfx4"));
        Assert.Equal(new Vector3(8, 1, 0), v.transform.position);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ShampooLathersBothSidesOfTheHairAndTheStepMovesOn(bool automatic)
    {
        ShampooController shampoo = null;
        SudController suds = null;
        var s = Hair("shampoo", InstrumentType.Shampoo, g =>
        {
            var go = GirlScene.Touchable("Shampoo", Tray);
            var dragging = go.AddComponent<Dragging>();
            shampoo = g.girl.shampooController = go.AddComponent<ShampooController>();
            shampoo.dragging = dragging;
            shampoo.doctorInstrument = g.Kind<DoctorInstrument>(go, InstrumentType.Shampoo);
            suds = shampoo.sudController = Go("SudEmitter", Tray, go.transform).AddComponent<SudController>();
            suds.useFinishIndicator = true;
            suds.sudPrefab = EngineHost.MakeAsset(new GameObject("Sud")).AddComponent<Suds>().gameObject;
            shampoo.minSudTransform = Go("SudMin", new Vector3(-1, 1, 0)).transform;
            shampoo.maxSudTransform = Go("SudMax", new Vector3(3, 3, 0)).transform;
            shampoo.trayTransform = Go("ShampooTray", Tray).transform;
            // EmitOn goes to the suds at the start while the bottle moves to (0, 2, 0) within 0.75
            // s. The next step moves it to (2, 2, 0), and the third step lasts 0.5 s.
            g.girl.shampooTweenSequence = GirlSequences.New().Then(1.5f, suds.gameObject, "EmitOn", move: go, to: new Vector3(0, 2, 0))
                .Then(1.5f, suds.gameObject, move: go, to: new Vector3(2, 2, 0)).Then(0.5f, go, "Finish");
            // The last Then put "Finish" as a start event. These two lines make it the finish
            // event instead, so Finish is sent when the third step ends, 3.5 s in.
            g.girl.shampooTweenSequence.steps[2].startEvent = null;
            g.girl.shampooTweenSequence.steps[2].finishedEvent = "Finish";
        });
        s.Spell();
        if (automatic)
        {
            EngineHost.Run(5.8f);
            Assert.Equal(ShampooController.State.FinishedFromDefaultAction, shampoo.state);
        }
        else
        {
            // 1.2 s over one side alone is not enough suds; after lathering the other side as
            // well, the minimum is reached.
            s.Drag(Tray, new Vector3(0, 2, 0), 1.2f);
            Assert.False(suds.hasSpawnedMinimumAmountOfSuds);
            s.MoveTo(new Vector3(0, 2, 0), new Vector3(2, 2, 0));
            s.Hold(new Vector3(2, 2, 0), 1.2f);
            Assert.True(suds.hasSpawnedMinimumAmountOfSuds);
            s.Release();
        }
        // The suds counter is static and is read after either path.
        Assert.True(ShampooController.numberOfSuds > 20);
        Assert.True(Printed("play sfx0 (loop)"));
        Finishes(s);
        // The bottle's return to the tray is checked only after the drag.
        if (!automatic) Assert.True(Near(Tray, shampoo.transform.position));
    }

    [Theory, InlineData(false), InlineData(true)]
    public void ShowerRinsesTheSudsUnderItAndFinishesWhenNoneAreLeft(bool automatic)
    {
        Shower shower = null;
        Suds[] suds = null;
        var s = Hair("shower", InstrumentType.None, g =>
        {
            var go = GirlScene.Touchable("Shower", new Vector3(0, 8, 0), false);
            shower = g.girl.shower = go.AddComponent<Shower>();
            shower.dragging = go.AddComponent<Dragging>();
            shower.pulledPosition = Go("ShowerOut", new Vector3(0, 8, 0)).transform;
            shower.pushedPosition = Go("ShowerIn", new Vector3(0, 3, 0)).transform;
            var drop = EngineHost.MakeAsset(new GameObject("Drop")).AddComponent<ShowerDrop>();
            drop.displayObject = drop.gameObject;
            shower.dropPrefab = drop.gameObject;
            shower.hairStrandAnimations = new[] { Go("Strand", Vector3.zero).AddComponent<Animation>() };
            g.step.gameObjectsToEnable.Add(go);
            // Two suds sit at (-2, 1) and (2, 1), under the shower's path along y = 3.
            suds = new[] { -2f, 2f }.Select(x => Go("Suds" + x, new Vector3(x, 1, 0)).AddComponent<Suds>()).ToArray();
            foreach (Suds sud in suds) sud.canBeDestroyedByShower = true;
            // The static suds counter is set to match the two suds placed here.
            ShampooController.numberOfSuds = 2;
            // ShowerOn is sent at the start while the head moves to (-2, 3, 0) within 0.5 s. The
            // next step moves it to (2, 3, 0), and ShowerOff starts the third step.
            g.girl.showerTweenSequence = GirlSequences.New().Then(1f, go, "ShowerOn", move: go, to: new Vector3(-2, 3, 0))
                .Then(1f, go, move: go, to: new Vector3(2, 3, 0)).Then(0.5f, go, "ShowerOff");
        });
        s.Spell();
        Assert.True(Shower.isTurnedOn);
        // Within 0.1 s of spelling, some drop has fallen below y = 3.
        EngineHost.Run(0.1f);
        Assert.True(UnityEngine.Object.FindObjectsOfType<ShowerDrop>().Any(d => d.transform.position.y < 3));
        if (automatic)
        {
            EngineHost.Run(2.5f);
            Assert.Equal(1, ShampooController.numberOfSuds);
            EngineHost.Run(1f);
        }
        else
        {
            // The drag starts at the pushed position (0, 3) and holds 0.2 s over the left suds.
            s.Drag(new Vector3(0, 3, 0), new Vector3(-2, 3, 0), 0.2f);
            Assert.Equal(1, ShampooController.numberOfSuds);
            s.MoveTo(new Vector3(-2, 3, 0), new Vector3(2, 3, 0));
            s.Release();
        }
        Assert.Equal(0, ShampooController.numberOfSuds);
        Finishes(s);
        // A destroyed Unity object compares equal to null, so both suds must be gone.
        Assert.True(suds.All(x => x == null));
        Assert.False(Shower.isTurnedOn);
    }

    [Fact]
    public void TheSoreThroatExaminationPlaysItselfThroughOnceEachWordIsSpelled()
    {
        // Both scene names are registered for loading; the waiting room is expected after the
        // examination.
        EngineHost.BuildList.AddRange(new[] { "examination", "waitingRoom" });
        TongueDepressorAction depressor = null;
        FlashlightAction light = null;
        SprayAction spray = null;
        var s = GirlScene.Build(InstrumentType.TongueDepressor, "check", g =>
        {
            depressor = Depressor(g);
            light = Flashlight(g);
            spray = SprayBottle(g);
            // The spray's open mouth is the girl's sore-throat open mouth, so the spray's
            // all-better swap hides the mouth the depressor opened.
            spray.mouthOpen = g.girl.soreThroatMouthOpen;
            g.Step(InstrumentType.Flashlight, "light");
            g.Step(InstrumentType.Spray, "spray");
        });
        // Each pass spells the current step and waits up to 25 s for the index to reach the next
        // one, from 0 through 3.
        for (int step = 1; step <= 3; step++)
        {
            s.Spell();
            Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == step, 25f));
        }
        Assert.True(depressor.actionWasSuccessful && light.actionWasSuccessful && spray.actionWasSuccessful);
        Assert.True(spray.mouthOpenAllBetter.activeSelf);
        Assert.False(s.girl.soreThroatMouthOpen.activeSelf);
        // Once all three steps end, the waiting room must load within 5 s.
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "waitingRoom", 5f));
    }
}
