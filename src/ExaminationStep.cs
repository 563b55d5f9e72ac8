/*
 * Defines the serializable data that lays out a patient examination in the Inspector. Each
 * ExaminationStep bundles animation frames, objects to toggle, camera moves, an instrument type,
 * audio lists and, for gameplay steps, difficulty levels whose words carry alternatives. Word
 * entries also hold hidden bookkeeping about which vowel toys were used and where.
 * GirlExaminationObjects groups the scene references for the girl patient's faces and instruments.
 * A step resolves its instrument object on every read by asking the DoctorTray singleton for the
 * tray entry of its type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One difficulty tier; ExaminationStep keeps a list of these beside currentDifficultyIndex.
/// </summary>
[System.Serializable]
public class DifficultyLevel
{
    public List<MainWordInfo> words;
    public bool useSameWordIndexAsInPreviousStep;
    /// <summary>
    /// Starts false for every level.
    /// </summary>
    public bool completed = false;
}

/// <summary>
/// Alternatives are plain WordInfo, so an alternative cannot have alternatives of its own.
/// </summary>
[System.Serializable]
public class MainWordInfo : WordInfo
{
    public List<WordInfo> alternativeWords;
}

[System.Serializable]
public class WordInfo
{
    /// <summary>
    /// Defaults to an empty string, not null.
    /// </summary>
    public string targetWord = string.Empty;
    public AudioClip[] assistantVOList;
    public LocalizableAudioClip[] assistantVOListLoc;
    /// <summary>
    /// HideInInspector only hides these public fields; Unity still serializes them when their type
    /// allows.
    /// </summary>
    [HideInInspector]
    public List<ToyLetter> targetWordToyNrs;
    [HideInInspector]
    public int playCount;

    /// <summary>
    /// Five lists, one per vowel in a-e-i-o-u order; the last-used and count fields below follow
    /// the same order.
    /// </summary>
    [HideInInspector]
    public List<int> indexesA;
    [HideInInspector]
    public List<int> indexesE;
    [HideInInspector]
    public List<int> indexesI;
    [HideInInspector]
    public List<int> indexesO;
    [HideInInspector]
    public List<int> indexesU;//The lists contain indexes for toys that are not used on the current word

    [HideInInspector]
    public int aToyLastUsedAtIndex;  //For less repetition -1 means not used yet, the variables contain the index of the letter in the word in which the repeated vowel occured 
    [HideInInspector]
    public int eToyLastUsedAtIndex;
    [HideInInspector]
    public int iToyLastUsedAtIndex;
    [HideInInspector]
    public int oToyLastUsedAtIndex;
    [HideInInspector]
    public int uToyLastUsedAtIndex;

    /// <summary>
    /// Per-vowel usage counts, starting at 0.
    /// </summary>
    [HideInInspector]
    public int aToyUsedCount;
    [HideInInspector]
    public int eToyUsedCount;
    [HideInInspector]
    public int iToyUsedCount;
    [HideInInspector]
    public int oToyUsedCount;
    [HideInInspector]
    public int uToyUsedCount;
}

/// <summary>
/// Scene references for the girl patient, shown as one block in the Inspector; the class holds no
/// logic.
/// </summary>
[System.Serializable]
public class GirlExaminationObjects
{
    /// <summary>
    /// Field prefixes below follow these faces, such as soreThroat, fever, donut and hair.
    /// </summary>
    public enum FaceType { SoreThroat, Fever, Donut, HairBugs }

    /// <summary>
    /// Sore-throat face parts: eyelids, eyebrows, EyeMovement eyes and several mouth states.
    /// </summary>
    public GameObject soreThroatLeftEyelid;
    public GameObject soreThroatRightEyelid;
    public GameObject soreThroatLeftEyebrow;
    public GameObject soreThroatRightEyebrow;
    public EyeMovement soreThroatLeftEye;
    public EyeMovement soreThroatRightEye;
    public GameObject soreThroatMouthClosed;
    public GameObject soreThroatMouthOpen;
    public GameObject soreThroatMouthOpenWithMonster;
    public GameObject soreThroatMouthAllBetter;
    public GameObject soreThoatMouthHappy;

    public ObjectFrameAnimator sparkleAnimator;

    /// <summary>
    /// Each instrument here pairs an InstrumentController with, for some, a separate action
    /// component.
    /// </summary>
    public InstrumentController tongueDepressorController;
    public TongueDepressorAction tongueDepressorAction;

    public GameObject flashlightOff;
    public GameObject flashlightOn;

    public InstrumentController flashlightController;
    
    public ParticleSystem sprayParticles;

    public GameObject sprayBottleNotPressed;
    public GameObject sprayBottlePressed;

    public InstrumentController sprayController;
    public SprayAction sprayAction;
       
    public GameObject feverLeftoverMouth;
    public GameObject feverMouthSad;
    public GameObject feverMouthHappy;
    public EyeMovement feverLeftEye;
    public EyeMovement feverRightEye;
    public GameObject feverForeheadDiscoloration;
    public GameObject feverArm;

    /// <summary>
    /// Fever blood-pressure set: controller, cuff, pump and the RadialDial.
    /// </summary>
    public BloodPressureController bloodPressureController;
    public GameObject bloodPressureCuff;
    public GameObject bloodPressurePump;
    public RadialDial bloodPressureDial;

    public GameObject thermometer;
    public InstrumentController thermometerController;
    public ThermometerAction thermometerAction;

    public Transform thermometerTarget;
    public Transform thermometerMiddleTarget;
    public GameObject thermometerMouth;

    public GameObject thermometerMercury;
    public ThermometerRings thermometerRings;

    public GameObject sponge;
    public Transform spongeTarget;
    public InstrumentController spongeController;
    public SweatEmitter sweatEmitter;

    public GameObject medicineBottle;
    public GameObject medicineShadow;
    public GameObject medicineSpoon;
    public GameObject medicineSpoonLiquid;
    public InstrumentController spoonController;
    public SpoonAction spoonAction;

    public Transform spoonTarget;
    public Transform spoonMiddleTarget;
    public GameObject feverIrritatedEyes;
    public GameObject spoonMouth;

    /// <summary>
    /// Several instruments below pair a TweenSequence with a controller or component of their own.
    /// </summary>
    public TweenSequence spongeTweenSequence;

    public TweenSequence mirrorTweenSequence;
    public InstrumentController mirrorController;
    public MirrorAction mirrorAction;

    public TweenSequence dentalPickSequence;
    public InstrumentController dentalPickController;

    public TweenSequence toothbrushSequence;
    public InstrumentController toothbrushController;

    public TweenSequence rottenToothSequence;

    public TweenSequence needleSequence;
    public InstrumentController needleController;

    public TweenSequence toothExtractorSequence;
    public InstrumentController toothExtractorController;

    public EyeMovement donutLeftEye;
    public EyeMovement donutRightEye;

    public GameObject mirror;
    public GameObject dentalPick;
    public GameObject toothBrush;
    public GameObject needle;
    public GameObject toothExtractor;

    public TweenSequence icepackTweenSequence;
    public InstrumentController icePackController;

    public TweenSequence vacuumTweenSequence;
    public Vacuum vacuum;

    public TweenSequence shampooTweenSequence;
    public ShampooController shampooController;

    public TweenSequence showerTweenSequence;
    public Shower shower;

    /// <summary>
    /// Hair face parts: EyeMovement eyes and six strands, each with its own Animation.
    /// </summary>
    public EyeMovement hairLeftEye;
    public EyeMovement hairRightEye;
    public Animation hairStrand1Animation;
    public Animation hairStrand2Animation;
    public Animation hairStrand3Animation;
    public Animation hairStrand4Animation;
    public Animation hairStrand5Animation;
    public Animation hairStrand6Animation;

    public GameObject icepackObject;
}

//Descibes the examination flow of the patient
[System.Serializable]
public class ExaminationStep
{
    public string displayName = string.Empty;
    public ExaminationStepType type;

    //AE anim:
    [Header("*AE anim settings")]
    public AfterEffectAnimation afterEffectAnimation;
    public int startFrame = 0;
    public int endFrame = 0;
    public int startNextStepXFramesEarlier = 0;
    public string afterEffectAnimationPath = string.Empty;
    public bool afterEffectAnimationLoop = false;
    public bool destroyAEAnim = false; //Remove current AE anim when moving to next step
    public bool destroyAEAnimAtEndOfStep = false; //Remove current AE anim at the end of the step

    public AfterEffectAnimation blankFaceAnimation = null; //This will be played at the blank face frame at the end of the step and then destroyed.
    public int blankFaceFrame = 0;

    //Enable / disable gameobject
    [Header("*Toggling gameobjects")]
    public List<GameObject> gameObjectsToEnable;
    /// <summary>
    /// aeGameObjectsToDisable holds names as strings, not object references.
    /// </summary>
    public List<GameObject> gameObjectsToDisable;
    public List<string> aeGameObjectsToDisable;

    //Instrument
    public InstrumentType instrumentType;

    //Callback on step complete
    public string OnCompleteCallback = string.Empty;

    /// <summary>
    /// Hidden runtime values; the flags default to false and the index to 0.
    /// </summary>
    [HideInInspector]
    public bool completedWord;
    [HideInInspector]
    public bool userHasStartedInteractionThisStep;
    [HideInInspector]
    public int gameplayStepIndex; //Keep track of which step index it is in when only looking at the gameplay steps

    //Cam settings (leave at -1 for no change)
    [Header("*Cam settings (leave at -1 for no change)")]
    public float camSize = -1;
    /// <summary>
    /// Both tween times default to -1, matching the no-change convention of this header.
    /// </summary>
    public float camSizeTweenTime = -1;
    /// <summary>
    /// (-1,-1) is the no-change value for the camera position.
    /// </summary>
    public Vector2 camPos = new Vector2(-1, -1);
    public float camPosTweenTime = -1;

    //tool (same as instrument)
    public bool moveInstrumentBackOnTrayAtStepEnd = true;
    /// <summary>
    /// Both instrument end-of-step options default to true.
    /// </summary>
    public bool clearInstrumentOnStepEnd = true;

    /// <summary>
    /// Overwritten on every read of instrument, so it never serves as a lasting cache.
    /// </summary>
    DoctorInstrument _instrument;

    //Returns the instrument object for the given instrument type
    public DoctorInstrument instrument
    {
        get
        {
            // Resetting first means a missing tray yields null instead of an earlier read's
            // result.
            _instrument = null;

            if (DoctorTray.instance != null)
            {
                // A linear search of the tray list on each read; with duplicate types the last
                // entry wins.
                _instrument = DoctorTray.instance.GetInstrumentByType(instrumentType);
            }

            // Logs on every read that finds nothing, including when DoctorTray.instance is null.
            if (_instrument == null)
            {
                Debug.Log(instrumentType + ": instrument of type not found, make sure the instrument is referenced in the instruments list of the doctor tray");
            }

            return _instrument;
        }
    }

    [Header("*Difficulty and words setup (only used for gameplay interaction step)")]
    public List<DifficultyLevel> difficultyLevels;
    public List<InstrumentTargetController> instrumentTargets;

    /// <summary>
    /// Plain int, defaulting to 0.
    /// </summary>
    public int currentDifficultyIndex;

    //Audio for step
    [Header("*Audio for step:")]
    public AudioClip[] patientVOListOnStepStart;
    public AudioClip[] patientVOListOnInstrumentUse; //Gets played when the user starts a gameplay interaction
    public AudioClip[] patientVOListOnInstrumentCompleted;  //Used when the step is completed (gameplay teaching)

    public AudioClip[] sfxListOnStepStart;
    public bool loopSFXOnStepStart;
    public AudioClip[] sfxListOnInstrumentUse; //Gets played when the user starts a gameplay interaction
    public AudioClip[] sfxListOnInstrumentCompleted;

    /// <summary>
    /// Each assistant list is followed by a LocalizableAudioClip array for the same moment; patient
    /// and sfx lists have no such counterpart.
    /// </summary>
    public AudioClip[] assistantVOListOnStepStart;
    public LocalizableAudioClip[] assistantVOListOnStepStartLoc;
    public AudioClip[] assistantVOListOnWordCompleted;
    public LocalizableAudioClip[] assistantVOListOnWordCompletedLoc;
    public AudioClip[] assistantVOListOnStepEnd;
    public LocalizableAudioClip[] assistantVOListOnStepEndLoc;
    public AudioClip[] assistantVOListOnInstrumentUse; //(gets played when the user starts a gameplay interaction)
    public LocalizableAudioClip[] assistantVOListOnInstrumentUseLoc;
    public AudioClip[] assistanttVOListOnInstrumentCompleted; //Used when the step is completed (gameplay teaching)
    public LocalizableAudioClip[] assistanttVOListOnInstrumentCompletedLoc;

    /// <summary>
    /// Float delay for the step-start assistant VO, defaulting to 0.
    /// </summary>
    public float assistantVOOnStepStartDelay;
}
