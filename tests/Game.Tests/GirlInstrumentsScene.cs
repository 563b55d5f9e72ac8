/*
 * Builds the girl's examination room inside the test engine so that one instrument step can be
 * played through. Build creates the camera, the touch reference plane, the audio library, the
 * vowel and finger-button UI, the tray, the engine and one gameplay step, and then runs the
 * caller's setup so the instrument helpers can wire objects onto that scene. Spell brings the
 * examination to the step's action by feeding one rod detection per vowel. Press, MoveTo, Hold,
 * Release and Drag turn world points into screen touches, one frame at a time. Spell records the
 * step index, and Advanced compares against it to tell when that step has ended. GirlSequences
 * builds fixed-length tween sequences whose events and moves drive the instruments' automatic
 * play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// The girl's examination room as its scene holds it for one instrument step: camera, touch input
/// (layer 20 objects, layer 21 reference plane), audio, the examination controller with its face
/// parts and tray, and a gameplay step of the given instrument (Step adds more).
public class GirlScene
{
    public Camera cam;
    public ExaminationController exam;
    public GirlExaminationObjects girl;
    public DoctorTray tray;
    public ExaminationStep step;

    /// <summary>
    /// The parent is set before the position, so pos is a world position even for child objects.
    /// </summary>
    public static GameObject Go(string name, Vector3 pos, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.position = pos;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Makes a one-second mono clip of 44100 samples at 44100 Hz, not streamed. The tests recognise
    /// clips only by the name in the printed "play" lines.
    /// </summary>
    public static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }
    static AudioSource Source(GameObject go) { return go.AddComponent<AudioSource>(); }

    /// <summary>
    /// Each eye gets its own pupil child and a fresh Blinking, all at the origin.
    /// </summary>
    static EyeMovement Eye(string name)
    {
        var eye = Go(name, Vector3.zero).AddComponent<EyeMovement>();
        eye.pupil = Go(name + "Pupil", Vector3.zero, eye.transform).transform;
        eye.blinking = new EyeMovement.Blinking();
        return eye;
    }

    /// <summary>
    /// Setup runs inside EngineHost.Build after the scene and the first step exist, so it can use
    /// s.tray, s.girl, s.exam and s.step. The returned scene holds the references that setup filled
    /// in.
    /// </summary>
    public static GirlScene Build(InstrumentType type, string stepName, Action<GirlScene> setup)
    {
        var s = new GirlScene();
        EngineHost.Build(() =>
        {
            // The MainCamera tag lets Camera.main find this camera. It sits at z -10, in front of
            // the touch plane at z 5.
            var camGo = Go("Main Camera", new Vector3(0, 0, -10));
            camGo.tag = "MainCamera";
            s.cam = camGo.AddComponent<Camera>();
            Go("TouchInput", Vector3.zero).AddComponent<TouchInput>();
            var plane = Go("TouchPlane", new Vector3(0, 0, 5));
            plane.layer = TouchInput.REFERENCE_LAYER;
            // A 100 by 100 collider on the reference layer gives every touch something to hit,
            // wherever it lands in view.
            plane.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0.1f);

            var audio = Go("Audio", Vector3.zero);
            Source(audio);
            audio.AddComponent<DoctorAudioManager>();
            // Three child sources are added, and only sourceSFXLooped loops.
            foreach (string n in new[] { "sourceSFXLooped", "Voiceovers", "Voiceovers2" }) Source(Go(n, Vector3.zero, audio.transform)).loop = n == "sourceSFXLooped";
            var lib = audio.AddComponent<AudioLib>();
            lib.sfxListToolUsageCompleted = new List<AudioClip> { Clip("toolDone") };
            lib.sfxListCorrectSpellMagBoy = new[] { Clip("correct0"), Clip("correct1"), Clip("correct2"), Clip("correct3"), Clip("correct4") };
            lib.voListScaffoldingInstructionsFingerModeLoc = new[] { new LocalizableAudioClip(Clip("instructionsVO")) };
            lib.voListGoodJobDocLoc = new[] { new LocalizableAudioClip(Clip("goodJobVO")) };
            // Finger mode; the rods' detection and device data play no part in the instruments.
            var rods = Go("Rods", Vector3.zero).AddComponent<BRILELORManager>();
            rods.rods = new List<BRILELORRod>();
            rods.enabled = false;

            var examGo = Go("Examination", Vector3.zero);
            var exam = s.exam = examGo.AddComponent<ExaminationController>();
            exam.patientType = PatientType.OutsideProblemsGirl;
            exam.displayName = "examinationGirl";
            exam.word = Go("Word", Vector3.zero).AddComponent<TMPro.TextMeshPro>();
            exam.wordWithBlanks = Go("WordWithBlanks", Vector3.zero).AddComponent<TMPro.TextMeshPro>();
            exam.wordTargetOut = Go("WordOut", new Vector3(0, 10, 0)).transform;
            exam.trayTargetOut = Go("TrayOut", new Vector3(-10, -4, 0)).transform;
            exam.trayTargetIn = Go("TrayIn", new Vector3(-6, -4, 0)).transform;
            exam.wordTargetIn = Go("WordIn", new Vector3(0, 4, 0)).transform;
            exam.patient = Go("Patient", Vector3.zero).AddComponent<FaceControl>();
            exam.patientEye = Go("PatientEye", Vector3.zero).AddComponent<Eye>();
            exam.patientEye.pupil = Go("PatientPupil", Vector3.zero, exam.patientEye.transform).transform;
            exam.vowelsTray = Go("VowelsTrayUI", Vector3.zero).AddComponent<VowelsTray>();
            var buttons = exam.vowelsTray.fingerModeButtonsController = Go("FingerButtons", Vector3.zero).AddComponent<FingerModeButtonsController>();
            buttons.panel = Go("FingerPanel", Vector3.zero);
            buttons.buttonColliders = new Collider2D[0];
            buttons.letters = new List<Wobbly>();
            buttons.lettersTextMeshes = new TMPro.TextMeshPro[5];
            exam.vowelsTray.vowels = new List<Wobbly>();
            exam.vowelsTray.vowelsTrayCenterTargetPositionForSingleLetter = Go("VowelCenter", Vector3.zero).transform;
            // Builds five vowels and five finger buttons. Each button's text mesh goes into the
            // slot of lettersTextMeshes with the same index, which is why that array was sized 5.
            for (int i = 0; i < 5; i++)
            {
                exam.vowelsTray.vowels.Add(Go("Vowel" + i, Vector3.zero, exam.vowelsTray.transform).AddComponent<Wobbly>());
                buttons.letters.Add(Go("Button" + i, Vector3.zero, buttons.panel.transform).AddComponent<Wobbly>());
                buttons.lettersTextMeshes[i] = buttons.letters[i].gameObject.AddComponent<TMPro.TextMeshPro>();
            }

            var trayGo = Go("Tray", new Vector3(-6, -4, 0));
            trayGo.AddComponent<SpriteRenderer>();
            var tray = s.tray = trayGo.AddComponent<DoctorTray>();
            tray.vowelsTray = Go("VowelsTray", Vector3.zero, trayGo.transform);
            tray.vowelsTrayTargetOut = Go("VowelsOut", new Vector3(0, 10, 0)).transform;
            tray.vowelsTrayTargetIn = tray.vowelsTrayTargetInOnLeft = tray.vowelsTrayTargetInOnLeftFingerMode = Go("VowelsIn", new Vector3(0, 6, 0)).transform;
            tray.shadowOnLeft = Go("ShadowLeft", Vector3.zero);
            tray.shadowOnTop = Go("ShadowTop", Vector3.zero);
            tray.shadowOnTopFingerModeTray = Go("ShadowFinger", Vector3.zero);
            tray.vowelsTrayToyModeContainer = Go("ToyMode", Vector3.zero);
            tray.vowelsTrayFingerModeContainer = Go("FingerMode", Vector3.zero);
            tray.spriteRenderers = new SpriteRenderer[0];
            tray.spriteRenderersVowelsTray = new SpriteRenderer[0];
            tray.fingerModeLetterSorters = new RenderTextMeshProOnSpriteLayer[0];
            // Thirty empty slots let Kind assign each instrument by index without growing the
            // list.
            tray.instruments = new List<DoctorInstrument>(new DoctorInstrument[30]);
            exam.tray = tray;

            var engine = Go("Engine", Vector3.zero).AddComponent<DoctorGameEngine>();
            engine.Examinations = new List<DoctorGameEngine.Examination> { new DoctorGameEngine.Examination { examinationController = exam } };
            // The engine knows this one examination only, with one completion effect asset.
            engine.FxParticleInstrumentActionComple = new[] { EngineHost.MakeAsset(new GameObject("DoneFx")) };

            var girl = s.girl = exam.girlExaminationObjects = new GirlExaminationObjects();
            // Every public field of GirlExaminationObjects typed EyeMovement gets its own eye,
            // named after the field. Tests can therefore read any of them, such as
            // soreThroatLeftEye or donutLeftEye.
            foreach (var f in typeof(GirlExaminationObjects).GetFields())
                if (f.FieldType == typeof(EyeMovement)) f.SetValue(girl, Eye(f.Name));

            exam.examinationSteps = new List<ExaminationStep>();
            // The step exists before setup runs, so setup can add objects to
            // s.step.gameObjectsToEnable or insert steps around it.
            s.step = s.Step(type, stepName);
            setup(s);
        });
        return s;
    }

    /// Adds a gameplay step of the examination, its word being the step's name.
    public ExaminationStep Step(InstrumentType type, string name)
    {
        // The step has one difficulty level holding one word, whose target is the step's name;
        // Spell reads that word's targetWordToyNrs. Both end-of-step instrument flags are off. The
        // eight use clips are named sfx0 to sfx7, and the tests match those names in the printed
        // lines.
        var step = new ExaminationStep
        {
            displayName = name,
            type = ExaminationStepType.GameplayInteraction,
            instrumentType = type,
            moveInstrumentBackOnTrayAtStepEnd = false,
            clearInstrumentOnStepEnd = false,
            gameObjectsToEnable = new List<GameObject>(),
            gameObjectsToDisable = new List<GameObject>(),
            aeGameObjectsToDisable = new List<string>(),
            difficultyLevels = new List<DifficultyLevel> { new DifficultyLevel { words = new List<MainWordInfo> { new MainWordInfo { targetWord = name } } } },
            patientVOListOnInstrumentUse = new[] { Clip("patientVO") },
            patientVOListOnInstrumentCompleted = new[] { Clip("patientDoneVO") },
            sfxListOnInstrumentUse = new[] { Clip("sfx0"), Clip("sfx1"), Clip("sfx2"), Clip("sfx3"), Clip("sfx4"), Clip("sfx5"), Clip("sfx6"), Clip("sfx7") },
        };
        // Steps are appended in call order, so the step made in Build is index 0 unless a test
        // inserts one before it.
        exam.examinationSteps.Add(step);
        return step;
    }

    /// An instrument as the tray holds it: on the touch layer, draggable, with its controller,
    /// touch scaler and action.
    public T Instrument<T, TKind>(string name, Vector3 pos, InstrumentType type) where T : InstrumentAction where TKind : DoctorInstrument
    {
        // The instrument is a touchable box collider at pos on the interactable layer, with its
        // kind registered on the tray.
        var go = Touchable(name, pos);
        var kind = Kind<TKind>(go, type);
        var controller = go.AddComponent<InstrumentController>();
        controller.dragging = go.AddComponent<Dragging>();
        controller.touchScaler = go.AddComponent<TouchScaler>();
        controller.touchScaler.dragging = controller.dragging;
        // The touched and untouched scales are the same, so the scaler has no size difference to
        // apply.
        controller.touchScaler.untouchedScale = controller.touchScaler.touchedScale = Vector3.one;
        // The tray target is a separate object at the starting position, so the home point stays
        // fixed while the instrument moves.
        controller.trayTarget = Go(name + "TrayTarget", pos).transform;
        controller.doctorInstrument = kind;
        var action = go.AddComponent<T>();
        controller.instrumentAction = action;
        // The controller and the action reference each other, and the caller gets the action back.
        action.instrumentController = controller;
        return action;
    }

    public static GameObject Touchable(string name, Vector3 pos, bool active = true)
    {
        var go = Go(name, pos, null, active);
        go.layer = TouchInput.INTERACTABLE_LAYER;
        go.AddComponent<BoxCollider>();
        return go;
    }

    public TKind Kind<TKind>(GameObject go, InstrumentType type) where TKind : DoctorInstrument
    {
        var kind = go.AddComponent<TKind>();
        kind.instrumentType = type;
        kind.spriteRenderers = new SpriteRenderer[0];
        // Standard interaction support is off on every kind made here.
        kind.useStandardInstrumentInteractionSupport = false;
        // The slot index is the type's value minus one, among the 30 slots made in Build.
        tray.instruments[(int)type - 1] = kind;
        return kind;
    }

    /// Lets the examination bring in the tray and the word, then spells the word's vowels as the
    /// rods (or the finger buttons) deliver them; the step's instrument action then starts.
    public void Spell()
    {
        // Gives the examination 2 s to bring in the tray and the word before spelling.
        EngineHost.Run(2f);
        // The index is recorded before spelling, so Advanced compares against the step this
        // spelling is for.
        spelledStep = exam.currentExaminationStepIndex;
        foreach (ToyLetter vowel in exam.currentExaminationStep.difficultyLevels[0].words[0].targetWordToyNrs)
        {
            // Each letter becomes one detected rod whose id is the letter's value plus one, and
            // one frame is stepped per letter.
            BRILELORManager.instance.OnRodsDetected(new List<BRILELORFoundRod> { new BRILELORFoundRod(new BRILELORRod((int)vowel + 1)) });
            EngineHost.Step();
        }
        // Three frames after the last letter let the examination take the finished word.
        EngineHost.Run(3 / 60f);
    }

    /// <summary>
    /// WorldToScreenPoint returns a Vector3, and the conversion to Vector2 drops the depth.
    /// </summary>
    public Vector2 Screen(Vector3 world) { return cam.WorldToScreenPoint(world); }

    /// <summary>
    /// One frame is stepped so the touch-down is taken in before any move follows.
    /// </summary>
    public void Press(Vector3 world) { EngineHost.TouchDown(0, Screen(world)); EngineHost.Step(); }

    /// Moves the held finger to a world point over the given time.
    public void MoveTo(Vector3 from, Vector3 to, float seconds = 0.2f)
    {
        // The frame count is seconds times 60, at least 1. For example, 0.2 s gives 12 frames,
        // 0.05 s gives 3, and anything under 1/60 s still gives one. Counting from i = 1 means the
        // first move is already one step past from, and the last one lands exactly on to.
        int frames = Mathf.Max(1, (int)(seconds * 60));
        for (int i = 1; i <= frames; i++) { EngineHost.TouchMove(0, Screen(Vector3.Lerp(from, to, (float)i / frames))); EngineHost.Step(); }
    }

    public void Hold(Vector3 at, float seconds)
    {
        // The predicate never returns true, so the wait always lasts the full time. Each
        // evaluation re-reports the finger at the given point, keeping the touch alive and still.
        EngineHost.RunUntil(() => { EngineHost.TouchMove(0, Screen(at)); return false; }, seconds);
    }

    /// Lifts the finger; the instrument sees it two frames later.
    public void Release() { EngineHost.TouchUp(0); EngineHost.Run(3 / 60f); }

    /// Presses at one point, drags to another and holds there.
    public void Drag(Vector3 from, Vector3 to, float hold = 0f) { Press(from); MoveTo(from, to); if (hold > 0) Hold(to, hold); }

    /// <summary>
    /// This is 0 until Spell runs.
    /// </summary>
    int spelledStep;

    /// Whether the step whose word was spelled last has ended.
    public bool Advanced { get { return exam.currentExaminationStepIndex > spelledStep; } }
}

/// A tween sequence as the scene sets it: steps of a set length, each sending its start and finish
/// events to a target and optionally moving an object.
public static class GirlSequences
{
    public static TweenSequence New()
    {
        // Each sequence gets its own object at the origin and starts with no steps.
        var seq = GirlScene.Go("Sequence", Vector3.zero).AddComponent<TweenSequence>();
        seq.steps = new List<TweenSequence.StepInfo>();
        return seq;
    }

    /// <summary>
    /// Each step waits exactly length seconds before the next, since automatic timing is off. A
    /// null start or finish leaves that event unset. The optional move tween takes half the length:
    /// Then(1f, ..., move: x, to: p) has x at p after 0.5 s, and the next step starts at 1 s. The
    /// sequence is returned for chaining.
    /// </summary>
    public static TweenSequence Then(this TweenSequence seq, float length, GameObject target, string start = null, string finish = null, GameObject move = null, Vector3 to = default(Vector3))
    {
        var step = new TweenSequence.StepInfo
        {
            startEvent = start, finishedEvent = finish, eventTarget = target, useAutomaticTimeToNextStep = false, timeToNextStep = length,
            tweens = new List<TweenSequence.TweenInfo>(), objectsToEnable = new List<GameObject>(), objectsToDisable = new List<GameObject>(),
        };
        if (move != null) step.tweens.Add(new TweenSequence.TweenInfo { objectToMove = move, usePosition = true, position = to, time = length / 2 });
        seq.steps.Add(step);
        return seq;
    }
}
