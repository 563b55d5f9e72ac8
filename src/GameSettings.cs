using UnityEngine;


/// <summary>
/// Static values shared across scenes for the whole session.
/// </summary>
public class GameSettings : MonoBehaviour
{
    public static int examinationIndex = 0; //global index for all examinations played on patients in random order

	public static int examinationIndexPatient0 = 0; //index of exam on pateint0
	public static int examinationIndexPatient1 = 0; //etc.
	public static int examinationIndexPatient2 = 0; //etc.

	public static int patient0PlayCount = 0; //how often patient0 got played
	public static int patient1PlayCount = 0; //etc.
	public static int patient2PlayCount = 0; //etc.

	public static int patientIndex = 0; //patient in the scene

    /// <summary>
    /// Together these control an optional wait, 1.5 s by default, for the child to pick an
    /// instrument up.
    /// </summary>
    public static bool waitForUserPickingUpInstrument = false;
    public static float waitForUserToPickUpInstrumentDuration = 1.5f;

    public static bool showSparklesOnInstrumentWhileOnTray = false;

	public static int currentScaffoldingType = 2; //0 = without highlight, 1 = with slow highlight, 2 = with fast highlight

    public static bool cheatCodeEnteredDebugMenu = false;

    /// <summary>
    /// Empty means no scene name has been set.
    /// </summary>
    public static string targetSceneName = string.Empty;

    public static bool beenToWaitingRoom = false;

    public static bool modeHasAlreadyBeenSelectedOnce = false;

}
