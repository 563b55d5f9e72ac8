/*
 * Checks each x-ray examination instrument through the statically imported ExaminationScene
 * helpers. Ready builds one gameplay step plus a closing step, lets a setup delegate wire the
 * instrument's scene objects before any frame, waits, answers with finger 3, and returns a scene
 * ready for dragging. Drag and Move drive touch 0 a frame per world point. Assertions read
 * instrument flags, Printed log lines for sounds, and currentExaminationStepIndex reaching 1. The
 * Wire methods are shared by the single-instrument tests and by the full examinations that play
 * every step in order through PlayStep.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static ExaminationScene;

public class XRayInstrumentsTests : EngineTest
{
    /// One gameplay step for the instrument (word "pinch", answered with the i button) and a closing
    /// After Effects step; `setup` wires what the scene holds for the instrument before the first frame.
    static ExaminationScene Ready<T>(InstrumentType type, Action<ExaminationScene, T> setup, PatientType patient = PatientType.Normal) where T : DoctorInstrument
    {
        // Build takes the patient and the step list; setup then runs before any frame, so each
        // instrument finds its wiring when it starts.
        ExaminationScene s = Build(patient, false, Gameplay<T>(type), Extro());
        setup(s, (T)s.instruments[type]);
        // Two seconds before the answer, then 0.6 s more before the test's first drag.
        EngineHost.Run(2f);
        s.Finger(3);
        EngineHost.Run(0.6f);
        return s;
    }

    /// A gameplay step for the instrument, answered with the i button; the tray gets the instrument's class.
    static ExaminationStep Gameplay<T>(InstrumentType type) where T : DoctorInstrument
    {
        // Kinds and InstrumentSlot are static settings read by Build; Kinds[type] makes the scene
        // create a T for this instrument.
        Kinds[type] = typeof(T);
        InstrumentSlot = new Vector3(-2, -3, 0);
        ExaminationStep step = Step(ExaminationStepType.GameplayInteraction, type, "pinch");
        FillClips(step);
        // Five use clips, sfxUse0 to sfxUse4; tests tell by the printed name which one an
        // instrument played.
        step.sfxListOnInstrumentUse = Enumerable.Range(0, 5).Select(i => Clip("sfxUse" + i)).ToArray();
        return step;
    }

    /// The closing After Effects step, whose animation the scene holds.
    static ExaminationStep Extro()
    {
        ExaminationStep end = AE("aeEnd", 1, 10);
        end.afterEffectAnimation = Add<AfterEffectAnimation>("extro");
        return end;
    }

    /// The child's finger goes down on the instrument and moves through the world points, a frame each.
    static void Drag(ExaminationScene s, DoctorInstrument d, params Vector2[] points)
    {
        // The finger goes down at the instrument's screen point and stays one frame before moving,
        // so the touch begins on the instrument.
        EngineHost.TouchDown(0, s.Screen(d));
        EngineHost.Step();
        Move(s, points);
    }

    static void Move(ExaminationScene s, params Vector2[] points)
    {
        foreach (Vector2 p in points)
        {
            // Points are world points, projected through the scene's camera.
            EngineHost.TouchMove(0, s.cam.WorldToScreenPoint(p));
            EngineHost.Step();
        }
    }

    static Transform At(string name, Vector3 position, Transform parent = null)
    {
        Transform t = new GameObject(name).transform;
        // Parented without keeping world position, then placed, so the given position is a world
        // position whatever the parent.
        t.SetParent(parent, false);
        t.position = position;
        return t;
    }

    // What the scene holds for each instrument (its parts and the examination's objects it works on), wired before the first frame.
    static void WireTweezer(ExaminationScene sc, Tweezer t)
    {
        // The tweezer test keeps dragging after the tweezer reaches its target and attaches the
        // worm.
        t.canBeDraggedWhenTargeReached = true;
        t.worm = sc.exam.worm;
        t.worm.transform.position = t.targetIn.position;
        t.worm.AddComponent<Wobbly>();
        // Refs is given the face field names, and the face objects go under the worm.
        Refs(t.worm.AddComponent<FaceControl>(), t.worm.transform, "neutralFace", "sadFace", "smileFace", "worriedFace");
        t.targetWormHeadphone = t.worm.transform;
        t.tip = At("tip", t.transform.position, t.transform);
        t.wormBottom = new GameObject("wormBottom");
    }

    static void WireSwab(ExaminationScene sc, Swab t)
    {
        t.canBeDraggedWhenTargeReached = true;
        Serialized(t.gameObject.AddComponent<WanderAround>());
        // The dirt collider at (2, 1) is both the swab's dirt and the examination's dirt to clean,
        // so the full examination reads the same renderer.
        t.dirt = sc.exam.cottonSwabDirtToClean = Add<BoxCollider2D>("_0007_dirt_to_clean", null, new Vector3(2, 1, 0)).gameObject;
        t.dirtRenderer = t.dirt.AddComponent<SpriteRenderer>();
        t.swabTip = At("tip", new Vector3(-2, -2, 0), t.transform);
        // A trigger plus a kinematic Rigidbody2D, so 2D trigger events fire when the tip overlaps
        // the dirt.
        t.swabTip.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        t.swabTip.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        SwabTipTriggerHandler handler = t.swabTip.gameObject.AddComponent<SwabTipTriggerHandler>();
        handler.swab = t;
        handler.myTargetTipDirt = t.swabTip1Dirt = Add<SpriteRenderer>("tipDirt", t.swabTip);
        // The tip dirt starts transparent; the swab test expects 0.1 after the first wipe.
        t.swabTip1Dirt.color = new Color(1, 1, 1, 0);
    }

    static void WireScissors(ExaminationScene sc, Scissors t)
    {
        t.canBeDraggedWhenTargeReached = true;
        t.scissorLeft = Add<Wobbly>("left", t.transform);
        t.scissorRight = Add<Wobbly>("right", t.transform);
        sc.exam.grass = Add<Grass>("grass", At("grassParent", Vector3.zero));
        // Blades at x 2.5 and 3.5: the scissors test drags to 2.4 and expects only the first cut,
        // then drags to 3.5 for the second.
        sc.exam.grass.herbs.AddRange(new[] { At("blade0", new Vector3(2.5f, 0, 0)), At("blade1", new Vector3(3.5f, 0, 0)) }.Select(b => b.gameObject));
    }

    static void WireMagnet(ExaminationScene sc, Magnet t)
    {
        t.canBeDraggedWhenTargeReached = true;
        // Target and handle container both sit at (2, 0); the magnet test expects a catch at 5.4
        // (3.4 away) but not at 5.6 (3.6 away).
        t.targetTransform = At("magnetTargetTransform", new Vector3(2, 0, 0));
        t.connectionPoint = At("connection", new Vector3(-2, -2, 0), t.transform);
        sc.exam.hoseHandleContainerGO = At("hoseHandleContainer", new Vector3(2, 0, 0)).gameObject;
        sc.exam.hoseHandle = Add<RotateInChunks>("hoseHandle", sc.exam.hoseHandleContainerGO.transform);
        sc.exam.hoseHandleDS = Add<RotateInChunks>("hoseHandleDS", sc.exam.hoseHandleContainerGO.transform);
        sc.exam.hoseTop = Add<SpriteRenderer>("hoseTop").gameObject;
        // Each handle gets a SpriteRenderer, so the magnet test can read the DoctorTray sorting
        // layer.
        foreach (RotateInChunks r in new[] { sc.exam.hoseHandle, sc.exam.hoseHandleDS }) r.gameObject.AddComponent<SpriteRenderer>();
    }

    static void WireScalpel(ExaminationScene sc, Scalpel t)
    {
        t.canBeDraggedWhenTargeReached = true;
        // The tip is offset (1, 1) from the scalpel and is a trigger with a kinematic body, so it
        // reports overlaps.
        t.tipTarget = At("tip", t.transform.position + new Vector3(1, 1, 0), t.transform);
        t.tipTarget.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        t.tipTarget.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        t.tipTarget.gameObject.AddComponent<ScalpelColliderHandler>().scalpel = t;
        // Cut point at (3, 1): drag points (1.9, 0.1) and (1.75, 0) plus the tip offset are about
        // 0.14 and 0.25 from it, and the test expects only the first to cut.
        t.hoseCutOffPointTarget = At("cutPoint", new Vector3(3, 1, 0));
        // The hose bottom's collider sits at (3, −1.5), which is (2, −2.5) plus the tip offset,
        // the point used by the second scalpel test.
        sc.exam.hoseBottomGO = Add<BoxCollider2D>("hoseBottom", At("hose", Vector3.zero), new Vector3(3, -1.5f, 0)).gameObject;
    }

    static void WireWrench(ExaminationScene sc, Wrench t)
    {
        t.canBeDraggedWhenTargeReached = true;
        t.wrench = Add<Wobbly>("wrenchSprite", t.transform);
        t.crankLoop = Clip("crankLoop");
        t.hoseHandle = At("hoseHandle", Vector3.zero);
        t.hoseHandleShadow = At("hoseHandleShadow", Vector3.zero);
        sc.exam.waterFlowSlowGO = new GameObject("waterSlow");
        // The fast-flow object carries the waterflow trigger and its clip; the wrench test fires
        // it with SendMessage.
        sc.exam.waterFlowFastGO = Add<NoseHoseWaterflowSFXTrigger>("waterFast").gameObject;
        sc.exam.waterFlowFastGO.GetComponent<NoseHoseWaterflowSFXTrigger>().sfxWaterflow = Clip("sfxWaterflow");
    }

    static void WireSyringe(ExaminationScene sc, Syringe t)
    {
        t.canBeDraggedWhenTargeReached = true;
        // Refs creates the balloon, rib and target objects by field name.
        Refs(sc.exam, null, "balloon", "balloonString", "balloon_DS", "balloonPop", "floatingRib", "floatingRibRibCageBottomTarget");
        sc.exam.balloon.transform.position = new Vector3(2, 0, 0);
        t.targetTransform = sc.exam.balloon.transform;
        t.connectionPoint = At("connection", t.transform.position, t.transform);
        Refs(sc.exam.floatingRib, sc.exam.floatingRib.transform, "neutralFace", "sadFace", "smileFace", "worriedFace");
        sc.exam.floatingRib.gameObject.AddComponent<Wobbly>();
        // The rib hangs from the balloon; the syringe test expects the pop to unparent it and the
        // rib to settle at its target at (1, −2).
        sc.exam.floatingRib.transform.parent = sc.exam.balloon.transform;
        sc.exam.floatingRibRibCageBottomTarget.position = new Vector3(1, -2, 0);
    }

    static void WireBigBandage(ExaminationScene sc, BigBandage t)
    {
        t.canBeDraggedWhenTargeReached = true;
        Refs(sc.exam, null, "bigBandageAnimation", "bandageWrap1", "bandageWrap2", "bandageWrap3", "bandageWrap4");
        // The bandage animation object gets a DoctorInstrument and starts inactive; the big
        // bandage test expects it active after the drop.
        Serialized(sc.exam.bigBandageAnimation.gameObject.AddComponent<DoctorInstrument>());
        sc.exam.bigBandageAnimation.gameObject.SetActive(false);
    }

    static void WireClamp(ExaminationScene sc, Clamp t)
    {
        Refs(sc.exam, null, "tromBONE_Bell_Music", "tromBONE_Slide", "healed_Bone_Arm", "tromBONE_Slide_CRACKED");
        // Four note animators, all expected inactive after the clamp goes on.
        sc.exam.musicNoteAnimators.AddRange(Enumerable.Range(1, 4).Select(i => Add<Animator>("note" + i)));
    }

    static void WireHammer(ExaminationScene sc, Hammer t)
    {
        t.canBeDraggedWhenTargeReached = true;
        t.hammerWobbly = Add<Wobbly>("hammerHead", t.transform, t.transform.position);
        t.hammerWobbly.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        t.hammerWobbly.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        // The hammer head is a trigger with a kinematic body, so its handler can meet the bone at
        // (4, 0), where the hammer test moves the finger.
        t.hammerWobbly.gameObject.AddComponent<HammerColliderHandler>().hammer = t;
        Refs(sc.exam, null, "tromBONE_Slide", "tromBONE_Slide_CRACKED", "tromBONE_OL_01", "smokePuffParticleSystem");
        sc.exam.tromBONE_OL_01.AddComponent<BoxCollider2D>();
        sc.exam.tromBONE_OL_01.name = "TromBONE_OL_01";
        sc.exam.tromBONE_OL_01.transform.position = new Vector3(4, 0, 0);
        // The cracked slide and the smoke start hidden; the hit is expected to show them and hide
        // the whole slide.
        sc.exam.tromBONE_Slide_CRACKED.SetActive(false);
        sc.exam.smokePuffParticleSystem.gameObject.SetActive(false);
        Add<Smoke>("smoke", sc.exam.smokePuffParticleSystem.transform);
    }

    static void WireRibForceps(ExaminationScene sc, Forceps t)
    {
        // This wiring and the trombone one differ in displayName and parts; the tests expect this
        // one to snap the rib and the other to pluck the slide.
        sc.exam.displayName = "xrayBoyBrokenRibs";
        t.canBeDraggedWhenTargeReached = true;
        // Two pose targets for the forceps step; the broken-ribs examination moves pose1 to (8,
        // 0), where ribCageArea sits.
        sc.exam.examinationSteps.First(st => st.instrumentType == InstrumentType.Forceps).instrumentTargets.AddRange(new[] { "pose0", "pose1" }.Select(n => Add<InstrumentTargetController>(n)));
        Transform tip = At("tipColliderRibCageFloatingRibConnectionArea", t.transform.position, t.transform);
        tip.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        tip.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        tip.gameObject.AddComponent<ForcepsColliderHandler>().forceps = t;
        // The rib sits at (4, 0), where the forceps test drags to grab it.
        sc.exam.floatingRib = Add<FaceControl>("OP_Floating_Rib", null, new Vector3(4, 0, 0));
        Refs(sc.exam.floatingRib, sc.exam.floatingRib.transform, "neutralFace", "sadFace", "smileFace", "worriedFace");
        sc.exam.floatingRib.gameObject.AddComponent<BoxCollider2D>();
        sc.exam.floatingRib.gameObject.AddComponent<Wobbly>();
        // ribCageArea at (8, 0) is where moving the held rib is expected to snap it in.
        Add<FloatingRibTriggerHandler>("ribCageArea", null, new Vector3(8, 0, 0)).gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
    }

    static void WireTromboneForceps(ExaminationScene sc, Forceps t)
    {
        sc.exam.displayName = "xrayBoyTrombone";
        t.canBeDraggedWhenTargeReached = true;
        t.sfxPluckBone = Clip("sfxPluckBone");
        sc.exam.examinationSteps.First(st => st.instrumentType == InstrumentType.Forceps).instrumentTargets.AddRange(new[] { "pose0", "pose1" }.Select(n => Add<InstrumentTargetController>(n)));
        Transform tip = At("tip", t.transform.position, t.transform);
        tip.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        tip.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        tip.gameObject.AddComponent<ForcepsColliderHandler>().forceps = t;
        // Cracked slide at (4, 0) with a kinematic body; the test expects the forceps to grab it
        // and expects it to fall once released.
        sc.exam.tromBONE_Slide_CRACKED = Add<BoxCollider2D>("TromBONE_Slide_CRACKED", null, new Vector3(4, 0, 0)).gameObject;
        sc.exam.tromBONE_Slide_CRACKED.AddComponent<Rigidbody2D>().isKinematic = true;
        // An empty bone object, expected under the slide after the grab.
        sc.exam.tromBONE_OL_01 = new GameObject("TromBONE_OL_01");
    }

    [Fact]
    public void TweezerAttachesTheWormStretchesItAndPopsItAtTwoAndAQuarter()
    {
        ExaminationScene s = Ready<Tweezer>(InstrumentType.Tweezer, WireTweezer);
        Tweezer tweezer = (Tweezer)s.instruments[InstrumentType.Tweezer];
        // Drags to (2, 0) and then a small step to 2.05; the tweezer should then be at its target
        // with the worm attached and the use sounds played.
        Drag(s, tweezer, new Vector2(2, 0), new Vector2(2.05f, 0));
        Assert.True(tweezer.hasReachedInPosition);
        Assert.True(tweezer.alreadyAttachedWorm);
        Assert.True(Printed("play patientVOListOnInstrumentUse"));
        Assert.True(Printed("sourceSFXLooped play sfxUse0"));

        Drag(s, tweezer, new Vector2(5, 0.1f), new Vector2(5, 0));
        float stretched = tweezer.worm.transform.localScale.x;
        // A drag to x 5 stretches the worm, but only up to 2.2.
        Assert.InRange(stretched, 1.01f, 2.2f);
        // Drags alternate y between 0 and 0.1 so every frame is a real move, for up to 30 tries
        // until the step's completion effect fires.
        for (int i = 0; i < 30 && s.exam.alreadyTriggeredInstrumentActionCompleteEffectThisStep == false; i++)
            Drag(s, tweezer, new Vector2(7, i % 2 * 0.1f));
        // The worm pops once its stretch reaches 2.25.
        Assert.True(tweezer.worm.transform.localScale.x >= 2.25f);
        Assert.True(Printed("play sfxUse1"));
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
        // After the step ends, the worm is expected more than 5 units from (2, 0).
        Assert.True(Vector2.Distance(tweezer.worm.transform.position, new Vector2(2, 0)) > 5);
    }

    [Fact]
    public void ScissorsCutTheBladesNearThemAndCompleteWhenAllAreCutAndTheFingerIsUp()
    {
        ExaminationScene s = Ready<Scissors>(InstrumentType.Scissors, WireScissors);
        Scissors scissors = (Scissors)s.instruments[InstrumentType.Scissors];
        s.exam.examinationSteps[0].clearInstrumentOnStepEnd = false;
        Drag(s, scissors, new Vector2(2, 0), new Vector2(2.4f, 0));
        // At 2.4 only blade0 at 2.5 is cut; blade1 waits for the drag to 3.5.
        Assert.False(s.exam.grass.herbs[0].activeSelf);
        Assert.True(s.exam.grass.herbs[1].activeSelf);
        Drag(s, scissors, new Vector2(3.5f, 0.1f));
        Assert.True(s.exam.grass.isFullyCut);
        // Fully cut, yet the step stays at 0 until the finger lifts.
        EngineHost.Run(0.5f);
        Assert.Equal(0, s.exam.currentExaminationStepIndex);
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
        // The scissors left in the scene report nothing for the next step.
        EngineHost.Step();
        Assert.False(s.exam.alreadyTriggeredInstrumentActionCompleteEffectThisStep);
    }

    [Fact]
    public void SwabTipOnTheDirtWipesATenthEveryQuarterSecondAndCleanCompletes()
    {
        ExaminationScene s = Ready<Swab>(InstrumentType.CottonSwab, WireSwab);
        Swab swab = (Swab)s.instruments[InstrumentType.CottonSwab];
        Drag(s, swab, new Vector2(2, 0));
        Assert.True(swab.hasReachedInPosition);
        // Two frames give the first wipe: dirt to 0.9, tip dirt to 0.1.
        EngineHost.Step();
        EngineHost.Step();
        Assert.Equal(0.9f, swab.dirtRenderer.color.a, 3);
        Assert.Equal(0.1f, swab.swabTip1Dirt.color.a, 3);
        Assert.True(Printed("play sfxUse"));
        // No second wipe 0.2 s later; at 0.1 every 0.25 s the dirt is gone after ten wipes, 2.5 s,
        // inside the next 3 s.
        EngineHost.Run(0.2f);
        Assert.Equal(0.9f, swab.dirtRenderer.color.a, 3);
        EngineHost.Run(3f);
        Assert.True(swab.dirtRenderer.color.a <= 0);
        Assert.Equal(0, s.exam.currentExaminationStepIndex);
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }

    [Fact]
    public void BandageDroppedOnTheWoundCoversItThenZoomsOut()
    {
        ExaminationScene s = Ready<Bandage>(InstrumentType.BoneBandage, (sc, t) => { });
        DoctorInstrument bandage = s.instruments[InstrumentType.BoneBandage];
        // The bone bandage needs no wiring; dropped on its target, it completes on release.
        Drag(s, bandage, new Vector2(2, 0));
        Assert.True(bandage.hasReachedInPosition);
        EngineHost.TouchUp(0);
        EngineHost.Step();
        Assert.True(s.exam.alreadyTriggeredInstrumentActionCompleteEffectThisStep);
        // Completion hides the word.
        Assert.False(s.exam.word.gameObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 10f));
        Assert.True(Printed("play sfxScanStop"));
        Assert.True(s.patient.smileFace.activeSelf);
    }

    [Fact]
    public void MagnetCatchesTheHoseHandleWithinThreeAndAHalfPullsItInAndCompletesOnFingerUp()
    {
        ExaminationScene s = Ready<Magnet>(InstrumentType.Magnet, WireMagnet);
        Magnet magnet = (Magnet)s.instruments[InstrumentType.Magnet];
        // 5.6 is 3.6 from the target at (2, 0) and catches nothing; 5.4 is 3.4 away and catches.
        Drag(s, magnet, new Vector2(5.6f, 0));
        Assert.False(magnet.attachedTarget);
        Drag(s, magnet, new Vector2(5.4f, 0));
        Assert.True(magnet.attachedTarget);
        Assert.True(Printed("play sfxListOnInstrumentCompleted"));
        // Up to 20 drags toward (2.2, 0 or 0.1), until the handle container hangs under the
        // magnet.
        for (int i = 0; i < 20 && s.exam.hoseHandleContainerGO.transform.parent == null; i++)
            Drag(s, magnet, new Vector2(2.2f, i % 2 * 0.1f));
        Assert.Equal(magnet.transform, s.exam.hoseHandleContainerGO.transform.parent);
        Assert.Equal("DoctorTray", s.exam.hoseHandle.GetComponent<SpriteRenderer>().sortingLayerName);
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 8f));
    }

    [Fact]
    public void CorkPlugsWithinAnEighthWithItsLineLocksAndZoomsOut()
    {
        ExaminationScene s = Ready<Cork>(InstrumentType.Cork, (sc, t) =>
        {
            t.canBeDraggedWhenTargeReached = true;
            sc.exam.corkTarget = t.targetIn;
            t.spriteRenderers = new[] { Add<SpriteRenderer>("cork", t.transform), Add<SpriteRenderer>("corkShadow", t.transform) };
        });
        DoctorInstrument cork = s.instruments[InstrumentType.Cork];
        // At 2.14 and then (2.13, 0.01) the cork has reached its target but is still draggable,
        // with no patient voice yet.
        Drag(s, cork, new Vector2(2.14f, 0), new Vector2(2.13f, 0.01f));
        Assert.True(cork.hasReachedInPosition);
        Assert.True(cork.draggingSupportEnabled);
        Assert.False(Printed("play patientVOListOnInstrumentUse"));
        // At 2.1 it locks: the voice plays, dragging support goes off, and both renderers move to
        // the patient_1 layer at orders 54 and 53.
        Drag(s, cork, new Vector2(2.1f, 0));
        Assert.True(Printed("play patientVOListOnInstrumentUse"));
        Assert.False(cork.draggingSupportEnabled);
        Assert.Equal(new[] { "patient_1", "patient_1" }, cork.spriteRenderers.Select(r => r.sortingLayerName));
        Assert.Equal(new[] { 54, 53 }, cork.spriteRenderers.Select(r => r.sortingOrder));
        EngineHost.TouchUp(0);
        EngineHost.Run(0.5f);
        Assert.True(s.exam.alreadyTriggeredInstrumentActionCompleteEffectThisStep);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 10f));
        Assert.True(Printed("play sfxScanStop"));
    }

    static ExaminationScene ReadyScalpel()
    {
        return Ready<Scalpel>(InstrumentType.Scalpel, WireScalpel);
    }

    [Fact]
    public void ScalpelCutsAtTheCutPointTheLowerHoseSlidesAwayAndFingerUpCompletes()
    {
        ExaminationScene s = ReadyScalpel();
        Scalpel scalpel = (Scalpel)s.instruments[InstrumentType.Scalpel];
        // The first drag gives no cut; the second cuts, completes the effect, and slides the lower
        // hose to y −5 within 3 s.
        Drag(s, scalpel, new Vector2(1.75f, 0));
        Assert.False(Printed("play sfxUse"));
        Drag(s, scalpel, new Vector2(1.9f, 0.1f));
        Assert.True(Printed("play sfxUse"));
        Assert.True(s.exam.alreadyTriggeredInstrumentActionCompleteEffectThisStep);
        EngineHost.Run(3f);
        Assert.Equal(-5f, s.exam.hoseBottomGO.transform.position.y, 2);
        Assert.Equal(0, s.exam.currentExaminationStepIndex);
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }

    [Fact]
    public void ScalpelTipTouchingTheLowerHoseCutsToo()
    {
        ExaminationScene s = ReadyScalpel();
        Scalpel scalpel = (Scalpel)s.instruments[InstrumentType.Scalpel];
        // A drag to (2, −2.5) puts the tip, offset (1, 1), on the hose bottom's collider at (3,
        // −1.5).
        Drag(s, scalpel, new Vector2(2, -2.5f));
        EngineHost.Run(0.1f);
        Assert.True(Printed("play sfxUse"));
    }

    [Fact]
    public void WrenchTurnsTheHoseHandlesSetsTheCrankVolumeSwitchesTheWaterAndCompletesAfterFourSeconds()
    {
        ExaminationScene s = Ready<Wrench>(InstrumentType.Wrench, WireWrench);
        Wrench wrench = (Wrench)s.instruments[InstrumentType.Wrench];
        Drag(s, wrench, new Vector2(2, 0));
        Assert.True(wrench.hasReachedInPosition);
        // The time the wrench reached its target, for the four-second completion check.
        float reached = Time.time;
        // The finger circles the wrench clockwise at 6 degrees a frame, across the zero heading.
        Func<int, Vector2> around = i => new Vector2(2 + 1.5f * Mathf.Cos(-i * 6 * Mathf.Deg2Rad), 1.5f * Mathf.Sin(-i * 6 * Mathf.Deg2Rad));
        // Twenty frames of 6° clockwise make 120°, a z rotation of −120 that eulerAngles reads as
        // 240, for both the wrench and the hose handle.
        for (int i = 1; i <= 20; i++) Move(s, around(i));
        Assert.Equal(240f, wrench.transform.eulerAngles.z, 1);
        Assert.Equal(240f, wrench.hoseHandle.eulerAngles.z, 1);
        Assert.True(Printed("sourceSFXLooped play crankLoop"));
        // While turning, the looped crank plays at volume 0.6 and the fast flow is shown.
        Assert.Equal(0.6f, DoctorAudioManager.instance.sourceSFXLooped.volume, 2);
        Assert.True(s.exam.waterFlowFastGO.activeSelf);
        s.exam.waterFlowFastGO.SendMessage("TriggerWaterSFX");
        Assert.True(Printed("play sfxWaterflow"));
        // By frame 70, after 420° of turning, the fast flow is off but the step is not done.
        for (int i = 21; i <= 70; i++) Move(s, around(i));
        Assert.False(s.exam.waterFlowFastGO.activeSelf);
        Assert.Equal(0, s.exam.currentExaminationStepIndex);
        // Keeps circling, up to frame 250, until the step advances; completion should come 4 to
        // 4.2 s after the wrench reached its target.
        for (int i = 71; i <= 250 && s.exam.currentExaminationStepIndex == 0; i++) Move(s, around(i));
        Assert.True(wrench.triggeredCompleteStep);
        Assert.InRange(Time.time - reached, 4f, 4.2f);
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }

    [Fact]
    public void SyringePopsTheBalloonWithinItsReachTheRibFallsAndTouchingTheTrayCompletes()
    {
        ExaminationScene s = Ready<Syringe>(InstrumentType.Syringe, WireSyringe);
        Syringe syringe = (Syringe)s.instruments[InstrumentType.Syringe];
        // At 4 the balloon stays; at 3.9 it pops and the rib is unparented.
        Drag(s, syringe, new Vector2(4, 0));
        Assert.True(s.exam.balloon.activeSelf);
        Move(s, new Vector2(3.9f, 0));
        Assert.False(s.exam.balloon.activeSelf);
        Assert.Null(s.exam.floatingRib.transform.parent);
        // Within 2 s the rib, with a worried face, reaches its target at (1, −2).
        EngineHost.Run(2f);
        Assert.True(s.exam.floatingRib.worriedFace.activeSelf);
        Assert.Equal(new Vector3(1, -2, 0), s.exam.floatingRib.transform.position);
        Assert.Equal(0, s.exam.currentExaminationStepIndex);
        // The step completes only when the syringe is moved onto the tray.
        Move(s, s.tray.transform.position, s.tray.transform.position + Vector3.right * 0.1f);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }

    [Fact]
    public void BigBandagePlaysTheWrapThenZoomsOut()
    {
        ExaminationScene s = Ready<BigBandage>(InstrumentType.BigBandage, WireBigBandage);
        DoctorInstrument bandage = s.instruments[InstrumentType.BigBandage];
        // After the drop, the instrument hides and the wrap animation object shows.
        Drag(s, bandage, new Vector2(2, 0), new Vector2(2.1f, 0));
        EngineHost.Run(2f);
        Assert.False(bandage.gameObject.activeSelf);
        Assert.True(s.exam.bigBandageAnimation.gameObject.activeSelf);
        EngineHost.TouchUp(0);
        EngineHost.Run(1.5f);
        Assert.True(Printed("play sfxUse"));
        Assert.True(s.exam.alreadyTriggeredInstrumentActionCompleteEffectThisStep);
        // The wrap may take up to 20 s; by the end bandageWrap1 is hidden.
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 20f));
        Assert.False(s.exam.bandageWrap1.activeSelf);
    }

    [Fact]
    public void ClampClampsTheCrackedBoneAndStopsTheArmAnimation()
    {
        ExaminationScene s = Ready<Clamp>(InstrumentType.Clamp, WireClamp);
        // Starts the arm animation coroutine by name, so the bell music object is active before
        // the clamp goes on.
        s.exam.StartCoroutine("AnimateTromboneArm");
        EngineHost.Run(0.5f);
        Assert.True(s.exam.tromBONE_Bell_Music.activeSelf);
        DoctorInstrument clamp = s.instruments[InstrumentType.Clamp];
        Drag(s, clamp, new Vector2(2, 0));
        EngineHost.TouchUp(0);
        EngineHost.Run(0.3f);
        // The clamp plays sfxUse4, leaves its parent and stops the arm animation; 2 s later all
        // the notes are hidden.
        Assert.True(Printed("play sfxUse4"));
        Assert.Null(clamp.transform.parent);
        Assert.False(s.exam.tromBONE_Bell_Music.activeSelf);
        EngineHost.Run(2f);
        Assert.True(s.exam.musicNoteAnimators.All(a => !a.gameObject.activeSelf));
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }

    [Fact]
    public void HammerTouchingTheBoneSwingsAndCracksItWithSmokeAndFingerUpAfterASecondCompletes()
    {
        ExaminationScene s = Ready<Hammer>(InstrumentType.Hammer, WireHammer);
        Hammer hammer = (Hammer)s.instruments[InstrumentType.Hammer];
        Drag(s, hammer, new Vector2(2, 0), new Vector2(2.1f, 0));
        // Moves onto the bone at (4, 0); the crack should come 0.9 to 1.1 s later, with smoke and
        // the whole slide hidden.
        Move(s, new Vector2(4, 0));
        EngineHost.Run(0.9f);
        Assert.False(s.exam.tromBONE_Slide_CRACKED.activeSelf);
        EngineHost.Run(0.2f);
        Assert.True(s.exam.tromBONE_Slide_CRACKED.activeSelf);
        Assert.False(s.exam.tromBONE_Slide.activeSelf);
        Assert.True(s.exam.smokePuffParticleSystem.gameObject.activeSelf);
        Assert.True(Printed("play sfxUse"));
        Assert.Equal(0, s.exam.currentExaminationStepIndex);
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }

    [Fact]
    public void PinsPinTheBoneThenZoomOut()
    {
        // Refs puts the small and large pins under the pins instrument.
        ExaminationScene s = Ready<Pins>(InstrumentType.Pins, (sc, t) => Refs(sc.exam, t.transform, "smallPin", "largePin"));
        DoctorInstrument pins = s.instruments[InstrumentType.Pins];
        Drag(s, pins, new Vector2(2, 0));
        EngineHost.TouchUp(0);
        EngineHost.Run(4.5f);
        // After 4.5 s both pins are unparented at set positions, and both use clips have played.
        Assert.Null(s.exam.smallPin.transform.parent);
        Assert.Equal(new Vector3(5.972f, -0.22f, 0), s.exam.smallPin.transform.position);
        Assert.Equal(new Vector3(5.32f, 0.32f, 0), s.exam.largePin.transform.position);
        Assert.True(Printed("play sfxUse0") && Printed("play sfxUse1"));
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 10f));
    }

    [Fact]
    public void ForcepsGrabTheFloatingRibAndSnapItIntoTheRibCageWithANeutralFace()
    {
        ExaminationScene s = Ready<Forceps>(InstrumentType.Forceps, WireRibForceps);
        Forceps forceps = (Forceps)s.instruments[InstrumentType.Forceps];
        // Drags through (2, 0) and 2.1 onto the rib at (4, 0); a frame later the rib is a child of
        // the forceps.
        Drag(s, forceps, new Vector2(2, 0), new Vector2(2.1f, 0), new Vector2(4, 0));
        EngineHost.Step();
        Assert.Equal(forceps.transform, s.exam.floatingRib.transform.parent);
        Assert.True(Printed("play sfxUse1"));
        // 0.55 s for the forceps to hold the rib before the move to ribCageArea at (8, 0).
        EngineHost.Run(0.55f);
        Assert.True(forceps.alreadyAttachedTarget);
        Move(s, new Vector2(8, 0));
        EngineHost.Run(0.5f);
        // The rib snaps in: unparented, with a neutral face, at a set position.
        Assert.Null(s.exam.floatingRib.transform.parent);
        Assert.True(s.exam.floatingRib.neutralFace.activeSelf);
        Assert.Equal(new Vector3(-0.73f, -2.46f, 0), s.exam.floatingRib.transform.position);
        Assert.True(Printed("play sfxUse2"));
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }

    /// The girl's examination objects the older instruments use, each a new object of its name, and the patient's eye.
    static GirlExaminationObjects Girl(ExaminationScene sc, params string[] names)
    {
        Refs(sc.exam, null, "patientEye");
        GirlExaminationObjects girl = sc.exam.girlExaminationObjects = new GirlExaminationObjects();
        foreach (string n in names)
        {
            // GetField finds only public fields; a name that is not one gives null, and the
            // SetValue below then throws.
            System.Reflection.FieldInfo f = typeof(GirlExaminationObjects).GetField(n);
            GameObject go = new GameObject(n);
            // GameObject and Transform fields take the new object or its transform; any other
            // field type is added to it as a component.
            f.SetValue(girl, f.FieldType == typeof(GameObject) ? go : f.FieldType == typeof(Transform) ? go.transform : (object)go.AddComponent(f.FieldType));
            // An EyeMovement also needs a pupil child and a Blinking.
            if (f.GetValue(girl) is EyeMovement eye) { eye.pupil = At("pupil", Vector3.zero, go.transform); eye.blinking = new EyeMovement.Blinking(); }
        }
        return girl;
    }

    [Fact]
    public void OlderFlashlightWithinItsReachLightsUpShowsTheMonsterAndEndsTheStepFiveSecondsLater()
    {
        ExaminationScene s = Ready<Flashlight>(InstrumentType.Flashlight, (sc, t) =>
        {
            t.canBeDraggedWhenTargeReached = true;
            t.targetTransform = At("mouth", new Vector3(2, 0, 0));
            t.LightGO = new GameObject("light");
            t.LightGO.SetActive(false);
            Girl(sc, "flashlightOff", "flashlightOn", "soreThroatMouthOpen", "soreThroatMouthOpenWithMonster", "soreThroatLeftEye",
                "soreThroatRightEye", "soreThroatLeftEyelid", "soreThroatRightEyelid", "soreThroatLeftEyebrow", "soreThroatRightEyebrow");
            // The monster mouth starts hidden; the flashlight is expected to show it.
            sc.exam.girlExaminationObjects.soreThroatMouthOpenWithMonster.SetActive(false);
            t.spriteRenderers = new[] { Add<SpriteRenderer>("flashlight", t.transform) };
        }, PatientType.OutsideProblemsGirl);
        Flashlight flashlight = (Flashlight)s.instruments[InstrumentType.Flashlight];
        // At 4.53 there is no light and the renderer stays on patient_3; at 4.5 the light comes
        // on, the monster shows and the renderer moves to DoctorTray.
        Drag(s, flashlight, new Vector2(4.53f, 0));
        Assert.False(flashlight.LightGO.activeSelf);
        Assert.Equal("patient_3", flashlight.spriteRenderers[0].sortingLayerName);
        Move(s, new Vector2(4.5f, 0));
        Assert.True(flashlight.LightGO.activeSelf);
        Assert.True(s.exam.girlExaminationObjects.soreThroatMouthOpenWithMonster.activeSelf);
        Assert.Equal("DoctorTray", flashlight.spriteRenderers[0].sortingLayerName);
        EngineHost.TouchUp(0);
        // The next-step flag is set between 5 and 5.2 s after release.
        EngineHost.Run(5f);
        Assert.False(flashlight.alreadyTriggeredNextStepAfterDoneWithThis);
        EngineHost.Run(0.2f);
        Assert.True(flashlight.alreadyTriggeredNextStepAfterDoneWithThis);
    }

    [Fact]
    public void OlderSprayWithinItsReachSpraysAndEndsTheStepAfterFiveAndAHalfSeconds()
    {
        ExaminationScene s = Ready<Spray>(InstrumentType.Spray, (sc, t) =>
        {
            t.canBeDraggedWhenTargeReached = true;
            t.targetTransform = At("throat", new Vector3(2, 0, 0));
        });
        Spray spray = (Spray)s.instruments[InstrumentType.Spray];
        // The same reach as the flashlight: at 4.53 not attached, at 4.5 attached with dragging
        // support off.
        Drag(s, spray, new Vector2(4.53f, 0));
        Assert.False(spray.attachedTarget);
        Move(s, new Vector2(4.5f, 0));
        Assert.True(spray.attachedTarget);
        Assert.False(spray.draggingSupportEnabled);
        EngineHost.TouchUp(0);
        // The flag is still unset after 5.7 s; the step is then expected to advance within 5 s
        // more.
        EngineHost.Run(5.7f);
        Assert.False(spray.alreadyTriggeredNextStepAfterDoneWithThis);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }

    [Fact]
    public void AFixedInstrumentDroppedShortOfItsTargetStaysThereAndReleaseResumesTheAction()
    {
        ExaminationScene s = Ready<Bandage>(InstrumentType.BoneBandage, (sc, t) => { });
        DoctorInstrument bandage = s.instruments[InstrumentType.BoneBandage];
        // At 2.2, short of the target: not reached, marked to check again on touch end, and it
        // stays put while held.
        Drag(s, bandage, new Vector2(2.2f, 0));
        Assert.False(bandage.hasReachedInPosition);
        Assert.True(bandage.checkAgainOnTouchEnd);
        EngineHost.Run(1f);
        Assert.InRange(Vector2.Distance(new Vector2(2.2f, 0), bandage.transform.position), 0f, 0.01f);
        EngineHost.TouchUp(0);
        EngineHost.Step();
        // Still not reached the frame after release; within 2 s it moves onto bandageTarget.
        Assert.False(bandage.hasReachedInPosition);
        EngineHost.Run(2f);
        Assert.True(bandage.hasReachedInPosition);
        Assert.Equal(s.exam.bandageTarget.position, bandage.transform.position);
    }

    [Fact]
    public void TouchingTheInstrumentPausesAutomaticPlayAndATapElsewhereResumesIt()
    {
        ExaminationScene s = Ready<Bandage>(InstrumentType.BoneBandage, (sc, t) => { });
        DoctorInstrument bandage = s.instruments[InstrumentType.BoneBandage];
        // 3.5 + 0.5 s of waiting, after which the bandage has left its tray position on its own.
        EngineHost.Run(3.5f + 0.5f);
        Vector3 start = bandage.transform.position;
        Assert.NotEqual(bandage.positionOnTray, (Vector2)start);
        EngineHost.TouchDown(0, s.Screen(bandage));
        EngineHost.Step();
        Vector3 paused = bandage.transform.position;
        // While the bandage is held, automatic play stops and its position holds for 2 s.
        EngineHost.Run(2f);
        Assert.Equal(paused, bandage.transform.position);
        Assert.False(bandage.hasReachedInPosition);
        EngineHost.TouchUp(0);
        EngineHost.Step();
        // A tap far from the bandage, at (−6, 0), resumes automatic play, which reaches the target
        // and completes within 2 s.
        EngineHost.Tap(s.cam.WorldToScreenPoint(new Vector3(-6, 0, 0)));
        EngineHost.Run(2f);
        Assert.True(bandage.hasReachedInPosition);
        Assert.True(s.exam.alreadyTriggeredInstrumentActionCompleteEffectThisStep);
    }

    [Fact]
    public void CompletionEffectPlaysOnceAStepAndTheStepAdvancesOnceThoughBothReleaseAndUpdateEndIt()
    {
        ExaminationScene s = Ready<Scissors>(InstrumentType.Scissors, WireScissors);
        Drag(s, s.instruments[InstrumentType.Scissors], new Vector2(2, 0), new Vector2(2.4f, 0), new Vector2(3.5f, 0));
        EngineHost.Run(1f);
        // Only one sparkle, even though both the release and the update end the step.
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "completeSparkle(Clone)");
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
        EngineHost.Run(1f);
        // The step's play count key, built from step index 0 and the word "pinch", is saved as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("examination_exam_stepIndex_0_word_pinch_playCount"));
    }

    /// Steps 1 to n are gameplay steps: the child spells each word and leaves the instrument to play itself.
    static void SpellEachWordAndWait(ExaminationScene s, int n)
    {
        for (int step = 1; step <= n; step++) PlayStep(s, step);
    }

    /// The child spells the word of the gameplay step and leaves the instrument to play itself to the next step.
    static void PlayStep(ExaminationScene s, int step)
    {
        // Each wait is capped at 30 s, and the message names the step that stalled.
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == step, 30f), "step " + step);
        EngineHost.Run(2f);
        s.Finger(3);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == step + 1, 30f), "after step " + step);
    }

    [Fact]
    public void TheHeadWormXrayExaminationPlaysItselfFromZoomInToTheWaitingRoomOnceEachWordIsSpelled()
    {
        // Step 0 is the zoom-in, so the four gameplay steps are 1 to 4, followed by the closing
        // step.
        ExaminationScene s = Build(PatientType.Normal, false, Step(ExaminationStepType.ZoomInAtExaminationStart), Gameplay<Tweezer>(InstrumentType.Tweezer),
            Gameplay<Scissors>(InstrumentType.Scissors), Gameplay<Swab>(InstrumentType.CottonSwab), Gameplay<Bandage>(InstrumentType.BoneBandage), Extro());
        WireTweezer(s, (Tweezer)s.instruments[InstrumentType.Tweezer]);
        WireScissors(s, (Scissors)s.instruments[InstrumentType.Scissors]);
        // Two more blades, at 4.5 and 5.5, which the grass must also lose to be fully cut here.
        s.exam.grass.herbs.AddRange(new[] { At("blade2", new Vector3(4.5f, 0, 0)), At("blade3", new Vector3(5.5f, 0, 0)) }.Select(b => b.gameObject));
        WireSwab(s, (Swab)s.instruments[InstrumentType.CottonSwab]);
        // Refs creates the target transforms placed below; tweezerTargetOut at (9, 0) is where the
        // tweezer is expected to end.
        Refs(s.exam, null, "tweezerTarget", "tweezerTargetHalfOut", "tweezerTargetOut", "wormHeadPivot", "swabTarget", "scissorsTarget");
        s.exam.tweezerTarget.position = new Vector3(2, 0, 0);
        s.exam.tweezerTargetHalfOut.position = new Vector3(3, 0, 0);
        s.exam.tweezerTargetOut.position = new Vector3(9, 0, 0);
        s.exam.swabTarget.position = new Vector3(2, 1, 0);
        SpellEachWordAndWait(s, 4);
        Assert.True(s.exam.grass.isFullyCut);
        Assert.Equal(new Vector3(9, 0, 0), s.instruments[InstrumentType.Tweezer].transform.position);
        Assert.Equal(0f, s.exam.cottonSwabDirtToClean.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(s.exam.bandageTarget.position, s.instruments[InstrumentType.BoneBandage].transform.position);
        Assert.True(s.patient.smileFace.activeSelf);
        // After the closing step the waiting room loads and examinationIndex becomes 1.
        Assert.True(EngineHost.RunUntil(() => Printed("[scene] load waitingRoom"), 30f));
        Assert.Equal(1, GameSettings.examinationIndex);
    }

    [Fact]
    public void ForcepsOnTheTromboneGrabTheCrackedSlideWhichFallsWhenDropped()
    {
        ExaminationScene s = Ready<Forceps>(InstrumentType.Forceps, WireTromboneForceps);
        Forceps forceps = (Forceps)s.instruments[InstrumentType.Forceps];
        GameObject slide = s.exam.tromBONE_Slide_CRACKED;
        Drag(s, forceps, new Vector2(2, 0), new Vector2(2.1f, 0), new Vector2(4, 0));
        EngineHost.Step();
        Assert.Equal(forceps.transform, slide.transform.parent);
        Assert.Equal(slide.transform, s.exam.tromBONE_OL_01.transform.parent);
        Assert.True(Printed("play sfxPluckBone"));
        EngineHost.Run(2f);
        Assert.Equal(forceps.transform, slide.transform.parent);
        EngineHost.TouchUp(0);
        EngineHost.Run(0.7f);
        Assert.Null(slide.transform.parent);
        Assert.False(slide.GetComponent<Rigidbody2D>().isKinematic);
        Assert.False(slide.GetComponent<Collider2D>().enabled);
        EngineHost.Run(0.5f);
        Assert.True(slide.transform.position.y < -0.5f);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }

    [Fact]
    public void OlderNeedleWithinItsReachPlaysTheInjectionFromItsSecondStepThenEndsTheStep()
    {
        GameObject injection = new GameObject("injection");
        ExaminationScene s = Ready<Needle>(InstrumentType.Needle, (sc, t) =>
        {
            t.canBeDraggedWhenTargeReached = true;
            t.targetTransform = At("arm", new Vector3(2, 0, 0));
            GirlExaminationObjects girl = Girl(sc, "donutLeftEye", "donutRightEye");
            GameObject sequence = new GameObject("needleSequence");
            sequence.SetActive(false);
            girl.needleSequence = sequence.AddComponent<TweenSequence>();
            girl.needleSequence.steps = new System.Collections.Generic.List<TweenSequence.StepInfo> { Serialized(new TweenSequence.StepInfo()), Serialized(new TweenSequence.StepInfo()) };
            girl.needleSequence.steps[1].objectsToEnable.Add(injection);
            sequence.SetActive(true);
            injection.SetActive(false);
        });
        Needle needle = (Needle)s.instruments[InstrumentType.Needle];
        Drag(s, needle, new Vector2(4.2f, 0));
        Assert.False(needle.attachedTarget);
        Move(s, new Vector2(4.15f, 0));
        Assert.True(needle.attachedTarget);
        EngineHost.TouchUp(0);
        EngineHost.Run(0.1f);
        Assert.True(injection.activeSelf);
        EngineHost.Run(1.9f);
        Assert.False(needle.alreadyTriggeredNextStepAfterDoneWithThis);
        EngineHost.Run(0.2f);
        Assert.True(needle.alreadyTriggeredNextStepAfterDoneWithThis);
    }

    [Fact]
    public void TheNoseHoseXrayExaminationPlaysItselfThroughWrenchScalpelMagnetAndCork()
    {
        ExaminationScene s = Build(PatientType.Normal, false, Step(ExaminationStepType.ZoomInAtExaminationStart), Gameplay<Wrench>(InstrumentType.Wrench),
            Gameplay<Scalpel>(InstrumentType.Scalpel), Gameplay<Magnet>(InstrumentType.Magnet), Gameplay<Cork>(InstrumentType.Cork), Extro());
        WireWrench(s, (Wrench)s.instruments[InstrumentType.Wrench]);
        WireScalpel(s, (Scalpel)s.instruments[InstrumentType.Scalpel]);
        WireMagnet(s, (Magnet)s.instruments[InstrumentType.Magnet]);
        s.exam.grass = Add<Grass>("grass", At("grassParent", Vector3.zero));
        s.exam.grass.transform.parent.gameObject.SetActive(false);
        Refs(s.exam, null, "wrenchTarget", "scissorsTarget", "magnetTarget", "corkTarget");
        s.exam.wrenchTarget.position = new Vector3(2, 0, 0);
        s.exam.scissorsTarget.position = new Vector3(3, 0, 0);
        s.exam.magnetTarget.position = new Vector3(2, 1, 0);
        s.exam.corkTarget.position = new Vector3(2, -1, 0);
        SpellEachWordAndWait(s, 4);
        Assert.True(Printed("play sfxUse"));
        Assert.False(s.exam.waterFlowSlowGO.activeSelf);
        Assert.Equal(-5f, s.exam.hoseBottomGO.transform.position.y, 2);
        Assert.Equal(s.instruments[InstrumentType.Magnet].transform, s.exam.hoseHandleContainerGO.transform.parent);
        // The cork ends at a set position, not at corkTarget's (2, −1).
        Assert.Equal(new Vector3(1.65f, -0.78f, 0), s.instruments[InstrumentType.Cork].transform.position);
        Assert.True(EngineHost.RunUntil(() => Printed("[scene] load waitingRoom"), 30f));
    }

    [Fact]
    public void TheBrokenRibsXrayExaminationPlaysItselfThroughSyringeForcepsAndBigBandage()
    {
        ExaminationScene s = Build(PatientType.Normal, false, Step(ExaminationStepType.ZoomInAtExaminationStart), Gameplay<Syringe>(InstrumentType.Syringe),
            Gameplay<Forceps>(InstrumentType.Forceps), Gameplay<BigBandage>(InstrumentType.BigBandage), Extro());
        WireSyringe(s, (Syringe)s.instruments[InstrumentType.Syringe]);
        WireRibForceps(s, (Forceps)s.instruments[InstrumentType.Forceps]);
        WireBigBandage(s, (BigBandage)s.instruments[InstrumentType.BigBandage]);
        // pose1 is moved to (8, 0), the position WireRibForceps gave ribCageArea.
        s.exam.examinationSteps[2].instrumentTargets[1].transform.position = new Vector3(8, 0, 0);
        PlayStep(s, 1);
        Assert.False(s.exam.balloon.activeSelf);
        Assert.True(s.exam.floatingRib.worriedFace.activeSelf);
        PlayStep(s, 2);
        Assert.True(Printed("play sfxUse2"));
        Assert.True(s.exam.floatingRib.neutralFace.activeSelf);
        Assert.Null(s.exam.floatingRib.transform.parent);
        PlayStep(s, 3);
        Assert.True(s.exam.bigBandageAnimation.gameObject.activeSelf);
        // After the big bandage, the rib is hidden and the wrap is shown.
        Assert.False(s.exam.floatingRib.gameObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => Printed("[scene] load waitingRoom"), 30f));
    }

    [Fact]
    public void TheTromboneXrayExaminationPlaysItselfThroughClampHammerForcepsAndPins()
    {
        ExaminationScene s = Build(PatientType.Normal, false, Step(ExaminationStepType.ZoomInAtExaminationStart), Gameplay<Clamp>(InstrumentType.Clamp),
            Gameplay<Hammer>(InstrumentType.Hammer), Gameplay<Forceps>(InstrumentType.Forceps), Gameplay<Pins>(InstrumentType.Pins), Extro());
        WireClamp(s, (Clamp)s.instruments[InstrumentType.Clamp]);
        WireHammer(s, (Hammer)s.instruments[InstrumentType.Hammer]);
        WireTromboneForceps(s, (Forceps)s.instruments[InstrumentType.Forceps]);
        Refs(s.exam, s.instruments[InstrumentType.Pins].transform, "smallPin", "largePin");
        PlayStep(s, 1);
        Assert.True(Printed("play sfxUse4"));
        Assert.False(s.exam.tromBONE_Bell_Music.activeSelf);
        PlayStep(s, 2);
        Assert.True(s.exam.smokePuffParticleSystem.gameObject.activeSelf);
        // After the hammer, the clamp hangs from the cracked slide; the forceps step then
        // unparents that slide.
        Assert.Equal(s.exam.tromBONE_Slide_CRACKED.transform, s.instruments[InstrumentType.Clamp].transform.parent);
        PlayStep(s, 3);
        Assert.True(Printed("play sfxPluckBone"));
        Assert.Null(s.exam.tromBONE_Slide_CRACKED.transform.parent);
        PlayStep(s, 4);
        Assert.Equal(new Vector3(5.972f, -0.22f, 0), s.exam.smallPin.transform.position);
        Assert.True(EngineHost.RunUntil(() => Printed("[scene] load waitingRoom"), 30f));
    }

    [Fact]
    public void WrenchTurnedWithSoundEffectsOffPlaysNoCrank()
    {
        ExaminationScene s = Ready<Wrench>(InstrumentType.Wrench, WireWrench);
        // Sound effects are switched off after setup and before the turn.
        UserSettings.sfxEnabled = false;
        Wrench wrench = (Wrench)s.instruments[InstrumentType.Wrench];
        Drag(s, wrench, new Vector2(2, 0));
        // The finger moves counter-clockwise 0.1 rad a frame up to 2 rad, about 114.6°, the hose
        // handle's expected angle; no crank is printed.
        for (int i = 1; i <= 20; i++) Move(s, new Vector2(2 + 1.5f * Mathf.Cos(i * 0.1f), 1.5f * Mathf.Sin(i * 0.1f)));
        Assert.Equal(Mathf.Rad2Deg * 2f, wrench.hoseHandle.eulerAngles.z, 1);
        Assert.False(Printed("play crankLoop"));
    }

    [Fact]
    public void ForcepsSnapTheRibInWhenTheRibsConnectionAreaMeetsTheRibCage()
    {
        ExaminationScene s = Ready<Forceps>(InstrumentType.Forceps, (sc, t) =>
        {
            WireRibForceps(sc, t);
            // A trigger area on the rib and a rib cage at (8.2, 4.6) give a second way in: moving
            // the held rib to (10, 4) should snap it in just as ribCageArea does.
            Transform area = At("floatingRibConnectionAreaToRibCage", sc.exam.floatingRib.transform.position, sc.exam.floatingRib.transform);
            area.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            area.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
            RibCageColliderHandler cage = Add<RibCageColliderHandler>("ribCage", null, new Vector3(8.2f, 4.6f, 0));
            cage.forceps = t;
            cage.gameObject.AddComponent<BoxCollider2D>();
        });
        Forceps forceps = (Forceps)s.instruments[InstrumentType.Forceps];
        Drag(s, forceps, new Vector2(2, 0), new Vector2(2.1f, 0), new Vector2(4, 0));
        EngineHost.Run(0.55f);
        Move(s, new Vector2(10, 4));
        EngineHost.Run(0.5f);
        Assert.True(s.exam.floatingRib.neutralFace.activeSelf);
        Assert.Equal(new Vector3(-0.73f, -2.46f, 0), s.exam.floatingRib.transform.position);
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }
}
