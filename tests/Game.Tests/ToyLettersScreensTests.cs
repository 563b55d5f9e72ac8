/*
 * Checks the debug overlay's log and labels, then the CheckRods flow that Level builds: in finger
 * mode, three toys placed within two seconds of each other pause time behind a selection screen.
 * "No rods" resumes watching, while "rods" goes through UnlockScreen while locked and reloads the
 * level in rod mode once unlocked. Level builds every object in one EngineHost.Build and steps
 * once, so all of them start together.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ToyLettersScreensTests : ToyLettersTest
{
    [Fact]
    public void TheDebugOverlayLogsDetectedRodsAndLabelsThem()
    {
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, 1);
        Manager(newMethod: true, listen: false);
        // The debug script is built after the manager has already started.
        EngineHost.Build(() => new GameObject("Debug").AddComponent<BRILELORTestScript>());
        Down(0, Place(Rod(2), new Vector2(40, 40)));
        EngineHost.Step();
        Assert.Contains("Rods detected : { e  }", EngineHost.Logs);
        Assert.Contains("label: [BRILELORRod: name=e]", EngineHost.GuiDrawn);
        Assert.Contains(EngineHost.GuiDrawn, l => l.StartsWith("label: [BRILELORFoundRod: rod=[BRILELORRod: name=e]"));
    }

    BRILELORManager alternate;
    CheckRods check;
    UnlockScreen unlock;
    GameObject back;

    /// The level's objects CheckRods works with, in a mode chosen beforehand.
    void Level(bool rods)
    {
        // Stored before the managers are built, since they read the mode when starting.
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, rods ? 1 : 0);
        // Adds "doctor" to EngineHost.BuildList; the unlock test later expects "[scene] load
        // doctor" to be printed.
        EngineHost.BuildList.Add("doctor");
        Manager(listen: false);
        // The second, non-singleton manager is handed to both CheckRods and UnlockScreen.
        alternate = Manager(singleton: false, listen: false);
        EngineHost.Build(() =>
        {
            var cam = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            // The camera sits at z −10, so Press can project buttons at z 0 through Camera.main.
            cam.transform.position = new Vector3(0, 0, -10);
            check = new GameObject("CheckRods").AddComponent<CheckRods>();
            check.gameObject.AddComponent<AudioSource>();
            // 4410 samples at 44100 Hz make a 0.1 s clip.
            check.buttonSnd = AudioClip.Create("button", 4410, 1, 44100, false);
            check.alternateBRILELORManager = alternate;
            check.selectionScreen = new GameObject("Selection");
            // The two buttons are 6 units apart, each with a 2 × 2 box collider, so a press hits
            // only one of them.
            check.modeRodButton = Button("Rods", -3, check.selectionScreen);
            check.modeNoRodButton = Button("NoRods", 3, check.selectionScreen);
            unlock = new GameObject("Unlock").AddComponent<UnlockScreen>();
            unlock.alternativeDetectionManager = alternate;
            unlock.unlock = Child<AlphaTweenable>("Lock"); unlock.unlocked = Child<AlphaTweenable>("Unlocked");
            unlock.rod1 = Child<AlphaTweenable>("Rod1"); unlock.rod2 = Child<AlphaTweenable>("Rod2"); unlock.rod3 = Child<AlphaTweenable>("Rod3");
            unlock.restart = Child<Transform>("Restart").gameObject; unlock.info = Child<Transform>("Info").gameObject;
            back = unlock.back = Button("Back", 0, null);
            check.unlockScreen = unlock;
        });
        EngineHost.Step();
    }

    T Child<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.parent = unlock.transform;
        // Every GameObject already has a Transform, so Child<Transform> returns that one; any
        // other type is added.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static GameObject Button(string name, float x, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 0);
        if (parent != null) go.transform.parent = parent.transform;
        go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
        return go;
    }

    static void Press(GameObject button)
    {
        EngineHost.Tap(Camera.main.WorldToScreenPoint(button.transform.position), 9);
    }

    static void ToyPlacedAndLifted(float after = 0.5f)
    {
        // Three contacts; in finger mode they count as one toy all the same.
        Down(0, Place(Rod(1), new Vector2(40, 40)));
        EngineHost.Run(0.2f);
        Up(0, 1, 2);
        EngineHost.Run(after);
    }

    [Fact]
    public void ThreeToysInARowPauseForAChoiceAndNoRodsResumesWatching()
    {
        Level(rods: false);
        ToyPlacedAndLifted();
        ToyPlacedAndLifted();
        Assert.False(check.selectionScreen.activeSelf);
        ToyPlacedAndLifted();
        // The third toy opens the selection screen and stops time.
        Assert.True(check.selectionScreen.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        // Choosing no rods resumes time and starts the count over, so three more toys are needed.
        Press(check.modeNoRodButton);
        Assert.False(check.selectionScreen.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Printed("button"));
        Assert.False(BRILELORManager.instance.withRods);
        ToyPlacedAndLifted();
        ToyPlacedAndLifted();
        Assert.False(check.selectionScreen.activeSelf);
        ToyPlacedAndLifted();
        Assert.True(check.selectionScreen.activeSelf);
    }

    [Fact]
    public void RodsGoThroughTheUnlockScreenWhileLockedAndReloadTheLevelInRodModeOnceUnlocked()
    {
        Level(rods: false);
        for (int i = 0; i < 3; i++) ToyPlacedAndLifted();
        Press(check.modeRodButton);
        Assert.False(check.selectionScreen.activeSelf);
        Assert.True(unlock.open);
        // Back closes the locked unlock screen and resumes time, still in finger mode.
        Press(back);
        Assert.False(unlock.open);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(BRILELORManager.instance.withRods);

        ToyPlacedAndLifted();
        ToyPlacedAndLifted();
        Assert.False(check.selectionScreen.activeSelf);
        ToyPlacedAndLifted();
        // Once unlocked, the rods button switches the singleton to rod mode, saves 1, resumes time
        // and reloads the doctor scene.
        BRILELORManager.instance.unlocked = true;
        Press(check.modeRodButton);
        Assert.True(BRILELORManager.instance.withRods);
        Assert.Equal(1, PlayerPrefs.GetInt(BRILELORManager.PLAY_MODE_KEY));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Printed("[scene] load doctor"));
    }

    [Fact]
    public void AGapOfOverTwoSecondsStartsTheCountOverAndInRodModeNothingIsWatched()
    {
        Level(rods: false);
        ToyPlacedAndLifted();
        // The 2.1 s wait after the second toy restarts the count, so the third and fourth toys
        // make only two.
        ToyPlacedAndLifted(2.1f);
        ToyPlacedAndLifted();
        ToyPlacedAndLifted();
        Assert.False(check.selectionScreen.activeSelf);

        EngineHost.Reset();
        // In rod mode CheckRods is destroyed during the build, so check compares equal to null.
        Level(rods: true);
        Assert.True(check == null);
    }
}
