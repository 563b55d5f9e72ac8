using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// The examination scene's objects and inspector data, built in code as its scene file would hold
/// them: engine, examination controller with its steps and words, tray with instruments in enum
/// order, vowels tray, finger buttons, patient face, audio, toys manager and curtain.
public class ExaminationScene
{
    public ExaminationController exam;
    public DoctorTray tray;
    public VowelsTray vowels;
    public FingerModeButtonsController fingers;
    public BRILELORManager toys;
    public FaceControl patient;
    public Camera cam;
    public CurtainController curtain;
    public ExaminationVOController vo;
    public Dictionary<InstrumentType, DoctorInstrument> instruments = new Dictionary<InstrumentType, DoctorInstrument>();
    /// The instrument classes the next Build puts on the tray (DoctorInstrument for types not listed).
    public static readonly Dictionary<InstrumentType, Type> Kinds = new Dictionary<InstrumentType, Type>();
    /// Where the next Build lays the tray's instruments, in world space (the tray is at y -10).
    public static Vector3 InstrumentSlot = new Vector3(-2, -10, 0);

    /// A gameplay step (with words) or another kind of step; the lists empty, as Unity leaves them.
    public static ExaminationStep Step(ExaminationStepType type, InstrumentType instrument = InstrumentType.None, params string[] words)
    {
        ExaminationStep step = Serialized(new ExaminationStep { type = type, instrumentType = instrument, displayName = type + "" });
        if (words.Length > 0)
            step.difficultyLevels.Add(Level(words));
        return step;
    }

    public static DifficultyLevel Level(params string[] words)
    {
        return new DifficultyLevel { words = words.Select(w => Serialized(new MainWordInfo { targetWord = w })).ToList() };
    }

    /// An After Effects step whose blank prefab is registered under its path.
    public static ExaminationStep AE(string path, int start, int end, int earlier = 0)
    {
        GameObject prefab = EngineHost.MakeAsset(new GameObject(path));
        prefab.AddComponent<AfterEffectAnimation>();
        EngineHost.RegisterResource(path, prefab);
        ExaminationStep step = Step(ExaminationStepType.AfterEffectStep);
        step.afterEffectAnimationPath = path;
        step.startFrame = start;
        step.endFrame = end;
        step.startNextStepXFramesEarlier = earlier;
        return step;
    }

    public static AudioClip Clip(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }

    public static ExaminationScene Build(PatientType patientType, bool withRods, params ExaminationStep[] steps)
    {
        GameSettings.examinationIndex = GameSettings.patientIndex = GameSettings.examinationIndexPatient0 = 0;
        GameSettings.waitForUserPickingUpInstrument = false;
        GameSettings.currentScaffoldingType = 2;
        // The toys' screen calibration ran earlier in the session (the manager is kept across scenes),
        // so its start fetches no device list.
        BRILELORUtils.OverrideDPI(160f);
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, withRods ? 1 : 0);
        EngineHost.BuildList.AddRange(new[] { "examination", "waitingRoom" });
        var s = new ExaminationScene();
        EngineHost.Build(() => s.Make(patientType, steps));
        Kinds.Clear();
        InstrumentSlot = new Vector3(-2, -10, 0);
        return s;
    }

    void Make(PatientType patientType, ExaminationStep[] steps)
    {
        cam = Add<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);

        toys = Add<BRILELORManager>("toys");
        toys.rods = Enumerable.Range(1, 5).Select(n => new BRILELORRod(n)).ToList();
        toys.fingerModeType = BRILELORManager.FingerModeType.EmulateExternally; // the finger buttons stand for the toys

        DoctorAudioManager audio = Add<AudioSource>("audio").gameObject.AddComponent<DoctorAudioManager>();
        foreach (string n in new[] { "Voiceovers", "Voiceovers2", "sourceSFXLooped" })
            Add<AudioSource>(n, audio.transform);
        FillClips(Add<AudioLib>("audioLib"));

        curtain = Add<CurtainController>("curtain");
        curtain.curtainCam = Add<Camera>("curtainCam", curtain.transform);
        curtain.loadingIconStethoscope = Add<SpriteRenderer>("stethoscope", curtain.transform);
        FillClips(curtain);

        // Finger buttons a, e, i, o, u in a row at the top of the screen.
        fingers = Add<FingerModeButtonsController>("fingerButtons");
        fingers.panel = new GameObject("panel");
        for (int i = 0; i < 5; i++)
        {
            Wobbly letter = Add<Wobbly>("button" + i, fingers.transform, new Vector3(-4 + 2 * i, 4, 0));
            fingers.letters.Add(letter);
            EasyTouchButton button = letter.gameObject.AddComponent<EasyTouchButton>();
            button.targetLetter = (EasyTouchButton.rodLetters)i;
            button.label = Add<TMPro.TextMeshPro>("label", letter.transform);
        }
        fingers.lettersTextMeshes = fingers.letters.Select(l => l.GetComponentInChildren<TMPro.TextMeshPro>()).ToArray();
        fingers.buttonColliders = fingers.letters.Select(l => (Collider2D)l.gameObject.AddComponent<BoxCollider2D>()).ToArray();

        tray = Add<DoctorTray>("tray", null, new Vector3(0, -10, 0));
        tray.gameObject.AddComponent<SpriteRenderer>();
        Refs(tray, tray.transform, "vowelsTray", "vowelsTrayTargetIn", "vowelsTrayTargetInOnLeft", "vowelsTrayTargetInOnLeftFingerMode", "vowelsTrayTargetOut",
            "shadowOnLeft", "shadowOnTop", "shadowOnTopFingerModeTray", "vowelsTrayToyModeContainer", "vowelsTrayFingerModeContainer");
        tray.vowelsTrayTargetIn.position = new Vector3(0, 2, 0);
        tray.vowelsTrayTargetOut.position = new Vector3(0, 12, 0);
        tray.vowelsTrayToyModeContainer.transform.parent = tray.vowelsTray.transform;
        vowels = Add<VowelsTray>("vowels", tray.vowelsTrayToyModeContainer.transform);
        vowels.fingerModeButtonsController = fingers;
        vowels.vowelsTrayCenterTargetPositionForSingleLetter = new GameObject("center").transform;
        for (int i = 0; i < 5; i++)
            vowels.vowels.Add(Add<Wobbly>("vowel" + "aeiou"[i], vowels.transform, new Vector3(-2 + i, 0, 0)));

        exam = Add<ExaminationController>("examination");
        exam.displayName = "exam";
        exam.patientType = patientType;
        exam.examinationSteps = steps.ToList();
        exam.tray = tray;
        exam.vowelsTray = vowels;
        Refs(exam, exam.transform, "word", "wordWithBlanks", "background", "xRayVision", "xrayPanelCenter", "xrayPanel", "xrayPanelTargetOut", "xrayPanelTargetIn",
            "xrayExaminatedPart", "xrayPanelNoise", "xrayPanelHologram", "xrayPanelFlicker", "mask", "worm", "trayTargetIn", "trayTargetOut", "wordTargetIn", "wordTargetOut",
            "bandageTarget", "magBoyFaceControl", "magazineBackTransform", "magazineBackDarkTransform");
        exam.trayTargetIn.position = new Vector3(0, -3, 0);
        exam.trayTargetOut.position = new Vector3(0, -10, 0);
        exam.wordTargetIn.position = new Vector3(0, 3, 0);
        exam.wordTargetOut.position = new Vector3(0, 10, 0);
        exam.bandageTarget.position = new Vector3(2, 0, 0);
        exam.xrayPanelTargetIn.position = new Vector3(-3, 0, 0);

        patient = Add<FaceControl>("patient");
        Refs(patient, patient.transform, "neutralFace", "sadFace", "smileFace", "worriedFace");
        exam.patient = patient;

        // The tray's instruments, one slot per instrument type in enum order.
        foreach (ExaminationStep step in steps.Where(st => st.instrumentType != InstrumentType.None))
        {
            GameObject slot = new GameObject(step.instrumentType + "");
            slot.transform.SetParent(tray.transform, false);
            slot.transform.position = InstrumentSlot;
            DoctorInstrument instrument = Serialized((DoctorInstrument)slot.AddComponent(Kinds.TryGetValue(step.instrumentType, out Type kind) ? kind : typeof(DoctorInstrument)));
            instrument.instrumentType = step.instrumentType;
            instrument.enticeRotationController = Add<Wobbly>("sprite", instrument.transform, instrument.transform.position);
            instrument.targetIn = exam.bandageTarget;
            instrument.dragScaleContainer = instrument.transform;
            instrument.gameObject.AddComponent<BoxCollider2D>();
            instruments[step.instrumentType] = instrument;
        }
        for (int t = 1; t <= instruments.Keys.Select(k => (int)k).DefaultIfEmpty(0).Max(); t++)
            tray.instruments.Add(instruments.TryGetValue((InstrumentType)t, out DoctorInstrument d) ? d : null);

        // Spoken prompts of two examinations: intro, closing line and one clip per word of the steps.
        vo = Add<ExaminationVOController>("vo");
        for (int i = 0; i < 2; i++)
            vo.examinations.Add(Serialized(new Examination { introVOs = new List<AudioClip> { Clip("intro" + i) }, extroVOs = new List<AudioClip> { Clip("extro" + i, 2f) },
                ExaminationWordVOs = steps.SelectMany(st => st.difficultyLevels).SelectMany(l => l.words).Select(w => new ExaminationWordVOInfo { targetWord = w.targetWord, targetClip = Clip("vo_" + w.targetWord) }).ToList() }));

        DoctorGameEngine engine = Add<DoctorGameEngine>("engine");
        engine.Examinations.Add(new DoctorGameEngine.Examination { examinationController = exam });
        engine.selfDestructSparkles = EngineHost.MakeAsset(new GameObject("sparkles"));
        engine.FxParticleInstrumentActionComple = new[] { EngineHost.MakeAsset(new GameObject("completeSparkle")) };
    }

    /// A behaviour on a new object, its serialized fields as Unity leaves them.
    public static T Add<T>(string name, Transform parent = null, Vector3 position = default(Vector3)) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return Serialized(go.AddComponent<T>());
    }

    /// Sets each named field to a new object of that name (the object, its transform or a component of the field's type).
    public static void Refs(Component owner, Transform parent, params string[] names)
    {
        foreach (string name in names)
        {
            FieldInfo f = owner.GetType().GetField(name);
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            f.SetValue(owner, f.FieldType == typeof(GameObject) ? go : f.FieldType == typeof(Transform) ? (object)go.transform : Serialized(go.AddComponent(f.FieldType)));
        }
    }

    /// Null arrays, lists and strings of serialized fields become empty, as Unity's serializer leaves them.
    public static T Serialized<T>(T o)
    {
        foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            if (f.GetValue(o) != null || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
            Type t = f.FieldType;
            if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
            else if (t == typeof(string)) f.SetValue(o, "");
        }
        return o;
    }

    /// Gives every clip field (single, array, list, localizable) one clip named after the field.
    public static void FillClips(object o)
    {
        foreach (FieldInfo f in o.GetType().GetFields())
        {
            Type t = f.FieldType;
            if (t == typeof(AudioClip)) f.SetValue(o, Clip(f.Name));
            else if (t == typeof(AudioClip[])) f.SetValue(o, new[] { Clip(f.Name) });
            else if (t == typeof(List<AudioClip>)) f.SetValue(o, new List<AudioClip> { Clip(f.Name) });
            else if (t == typeof(LocalizableAudioClip[])) f.SetValue(o, new[] { new LocalizableAudioClip(Clip(f.Name)) });
        }
    }

    public Vector2 Screen(Component c) { return cam.WorldToScreenPoint(c.transform.position); }

    /// A toy letter put on the screen, through the toys manager's own emulation of a detected rod.
    public static void Toy(int number) { BRILELORManager.instance.EmulateToy(number); EngineHost.Run(0.3f); }

    public void Finger(int letter) { EngineHost.Tap(Screen(fingers.letters[letter - 1])); }
}
