/// <summary>
/// Enumerates game states, audio channels, examination step kinds, tools, patients, vowel toys and
/// screen states that other scripts switch on.
/// </summary>
public enum ApplicationState
{
    idle = 0,
    modeSelection = 1,
    patientSelection = 2,
    ingame = 3
}

public enum AudioType
{
    Sound = 0,
    Music = 1,
    VoiceOver = 2,
    ExtendedStoryTelling = 3,
    ToBePlayedAnyway = 4
}

public enum ExaminationStepType
{
    AEAnimation = 0,
    AfterEffectStep = 0,
    ZoomInAtExaminationStart = 1,
    GameplayInteraction = 2,
    ZoomOutAtExaminationEnd = 3,
    CamMoveOrZoom = 4
}

public enum InstrumentType
{
    None = 0,
    Tweezer = 1,
    Scissors = 2,
    CottonSwab = 3,
    BoneBandage = 4,
    TongueDepressor = 5,
    Flashlight = 6,
    Spray = 7,
    Wrench = 8,
    Magnet = 9,
    Cork = 10,
    Scalpel = 11,
    Syringe = 12,
    Forceps = 13,
    BigBandage = 14,
    Clamp = 15,
    Hammer = 16,
    Pins = 17,
    /// <summary>
    /// TongueBoy also appears in PatientType; the two are separate enums with different numbers.
    /// </summary>
    TongueBoy = 18,
    BloodPressureCuff = 19,
    Thermometer = 20,
    Sponge = 21,
    Medicine = 22,
    Mirror = 23,
    DentalPick = 24,
    Toothbrush = 25,
    Needle = 26,
    ToothExtractor = 27,
    IcePack = 28,
    Shampoo = 29
}

public enum PatientType
{
    XRayBoy = 0,
    Normal = 0,
    OutsideProblemsGirl = 1,
    TongueBoy = 2,
    OutsideProblemsBoy = 3
}

public enum ToyLetter
{
    A = 0,
    E = 1,
    I = 2,
    O = 3,
    U = 4,
    /// <summary>
    /// None comes after the five vowels, so the vowel values run 0 to 4 without a gap.
    /// </summary>
    None = 5
}

public enum UIState
{
    idle = 0,
    loadingMenu = 1,
    modeSelection = 2,
    showingInstructionsWithRods = 3,
    showingInstructionsWithoutRods = 4,
    duringAnimationShowNumber = 5,
    showingDebugAnimationSelectionMenu = 6,
    cutscene = 7,
    ingame = 8,
    paused = 9,
    levelcomplete = 10,
    gameComplete = 11,
    titlescreen = 12,
    /// <summary>
    /// Values are explicit, so this state stays 13 wherever it is declared; Unity stores enum
    /// fields by number, so renumbering would change saved choices.
    /// </summary>
    showingInstructionsWithRodsFirstPlay = 13,
    unlockingScreen = 14
}

public enum UniWebViewOrientation
{
    Portrait = 0,
    LandScape = 1
}

public enum VowelsTrayPosition
{
    Left = 0,
    Top = 1
}
