/*
 * Scene-level tests of the waiting room from a first launch: the title, the cuff, the mode choice,
 * picking a patient, the curtain, the home buttons and the timing of voice lines. Scenes.Install
 * and SceneBuilder make Application.LoadLevel build scenes on demand. "waitingRoom" runs
 * WaitingRoom() and stores its controller in room, and any name starting with "patient" gets a
 * minimal examination scene. GameSettings statics are reset in the constructor and in Dispose so
 * one test's visit does not leak into the next. Tests advance time with Run and RunUntil and check
 * printed sound and analytics lines.
 */
using UnityEngine;
using Xunit;
using static LaunchScene;

/// The waiting room from a first launch: title, cuff, mode choice, patients, curtain and voice lines.
public class LaunchWaitingRoomTests : EngineTest, System.IDisposable
{
    WaitingRoomController room;

    public LaunchWaitingRoomTests()
    {
        // Cleared before any load so the first entry shows the title.
        GameSettings.beenToWaitingRoom = false;
        Scenes.Install();
        EngineHost.SceneBuilder = scene =>
        {
            // room is reassigned on every load of waitingRoom, so after returning from a patient
            // it refers to the new controller.
            if (scene == "waitingRoom") room = WaitingRoom();
            else if (scene.StartsWith("patient")) Examination();
        };
    }

    /// <summary>
    /// Resets the static progress that scene changes in a test leave behind.
    /// </summary>
    public void Dispose() { GameSettings.beenToWaitingRoom = false; GameSettings.examinationIndex = GameSettings.patientIndex = 0; }

    /// A patient scene's camera, sounds, menus and the tongue examination, as far as leaving it needs them.
    static void Examination()
    {
        Camera();
        Audio();
        Voices();
        var exam = Obj("Examination").AddComponent<ExaminationController>();
        exam.wordWithBlanks = Obj("wordWithBlanks", exam.transform).AddComponent<TMPro.TextMeshPro>();
        exam.patientType = PatientType.TongueBoy;
        ModeChoice();
        Unlock(BRILELORManager.instance);
    }

    /// <summary>
    /// Marks a mode as chosen unless told not to, loads the waiting room, then steps once and runs
    /// 2 s.
    /// </summary>
    void Enter(bool modeChosen = true)
    {
        if (modeChosen) PlayerPrefs.SetInt("PlayModeSelected", 1);
        Application.LoadLevel("waitingRoom");
        EngineHost.Step();
        EngineHost.Run(2f);
    }

    /// <summary>
    /// Taps a fixed screen point while the title shows.
    /// </summary>
    void TapTitle() { EngineHost.Tap(new Vector2(1024, 768)); }

    /// <summary>
    /// Five seconds after the tap is enough for the curtain to open, as the first test checks at
    /// 1.5 + 3.5 s.
    /// </summary>
    void ReachWaitingRoom()
    {
        Enter();
        TapTitle();
        EngineHost.Run(5f);
    }

    [Fact]
    public void TitleWithTheCurtainClosedThenATapGoesThroughTheCuffToTheWaitingRoom()
    {
        // A last played index of 3 gives patient 0 examination 0, and 1 gives patient 1
        // examination 2. Patient 2 has no stored index and may get any of 0 to 3.
        PlayerPrefs.SetInt("patient_0_lastPlayedIndex", 3);
        PlayerPrefs.SetInt("patient_1_lastPlayedIndex", 1);
        Enter();
        Assert.True(room.titlescreenElementsContainer.activeSelf);
        Assert.True(CurtainController.instance.isShowing);
        Assert.Equal(0, room.patients[0].examinationIndex);
        Assert.Equal(2, room.patients[1].examinationIndex);
        Assert.InRange(room.patients[2].examinationIndex, 0, 3);

        TapTitle();
        Assert.True(Printed("play press_play"));
        Assert.True(room.bloodPressureDial.isActive);
        EngineHost.Run(1.5f);
        Assert.True(Printed("play vo_welcome"));
        Assert.Equal(WaitingRoomController.State.waitingRoom, room.currentState);

        EngineHost.Run(3.5f);
        Assert.False(CurtainController.instance.isShowing);
        Assert.True(Printed("play curtain_open"));
        // Orthographic size close to 18.3 once the room is shown.
        Assert.Equal(18.3f, UnityEngine.Camera.main.orthographicSize, 1);
        Assert.False(room.titlescreenElementsContainer.activeSelf);
        Assert.True(ControllerUI.instance.ingameHomeButton2.gameObject.activeSelf);
    }

    [Fact]
    public void WithoutAChosenModeTheTapOpensTheModeChoiceAndPatientsCannotBePicked()
    {
        Enter(modeChosen: false);
        TapTitle();
        EngineHost.Run(1f);
        Assert.True(ModeSelectionScreen.instance.open);
        Assert.Equal(WaitingRoomController.State.modeSelection, room.currentState);
        Assert.False(Printed("play vo_welcome"));
        // While the mode choice is open, picking a patient logs no start.
        room.HandlePatientButtonPress(0);
        Assert.False(Printed(DoctorGAConstants.ACT_START_PATIENT));
    }

    [Fact]
    public void APickedPatientStandsUpThenTheCurtainClosesAndOpensInItsScene()
    {
        ReachWaitingRoom();
        // Read before the press so it can be compared with what the press stores in GameSettings.
        int exam = room.patients[2].examinationIndex;
        room.HandlePatientButtonPress(2);
        Assert.Equal(2, GameSettings.patientIndex);
        Assert.Equal(exam, GameSettings.examinationIndex);
        Assert.True(Printed("[analytics] event Menu " + DoctorGAConstants.ACT_START_PATIENT + " " + DoctorGAConstants.LABEL_GIRL));
        Assert.True(Printed("play vo_after_selection"));

        EngineHost.Run(0.5f);
        Assert.InRange(room.patients[2].afterEffectAnimation_Selected.currentFrame, 5, 20);
        EngineHost.Run(0.5f);
        Assert.True(CurtainController.instance.isShowing);
        Assert.True(Printed("play curtain_close"));
        Assert.Equal("waitingRoom", Application.loadedLevelName);
        EngineHost.Printed.Clear();
        // Patient index 2 loads the scene named patient_3.
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "patient_3", 3f));
        Assert.True(GameSettings.beenToWaitingRoom);
        EngineHost.Run(2f);
        Assert.True(Printed("play curtain_open"));
        Assert.False(CurtainController.instance.isShowing);
    }

    [Fact]
    public void HomeButtonsLeaveTheExaminationForTheWaitingRoomWithoutTheTitleAndFromThereToTheTitle()
    {
        ReachWaitingRoom();
        room.HandlePatientButtonPress(1);
        // Patient index 1 loads the scene named patient_2_proto tongue.
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "patient_2_proto tongue", 6f));
        ControllerUI ui = ControllerUI.instance;
        ui.OnSwitchedToIngame(); // as the examination's start does
        // The first home button reveals the second, which leaves the examination.
        Click(ui.ingameHomeButton1.gameObject);
        Assert.True(ui.ingameHomeButton2.gameObject.activeSelf);
        Click(ui.ingameHomeButton2.gameObject);
        Assert.True(Printed("[analytics] event Menu " + DoctorGAConstants.ACT_LEAVE_PATIENT + " " + DoctorGAConstants.LABEL_TONGUE));
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "waitingRoom", 3f));

        EngineHost.Run(1f);
        Assert.Equal(WaitingRoomController.State.waitingRoom, room.currentState);
        Assert.False(room.titlescreenElementsContainer.activeSelf);
        Assert.True(EngineHost.RunUntil(() => ui.ingameHomeButton2.gameObject.activeSelf, 3f));
        // In the waiting room the second home button returns to the title with the curtain closed.
        Click(ui.ingameHomeButton2.gameObject);
        Assert.Equal(WaitingRoomController.State.titlescreen, room.currentState);
        Assert.True(room.titlescreenElementsContainer.activeSelf);
        Assert.True(CurtainController.instance.isShowing);
    }

    [Fact]
    public void VoiceLinesWelcomeThenWaitingForSelectionThenThePickedBoysLine()
    {
        PlayerPrefs.SetInt("patient_0_lastPlayedIndex", 1);
        PlayerPrefs.SetInt("patient_2_lastPlayedIndex", 3);
        Enter();
        TapTitle();
        Assert.True(EngineHost.RunUntil(() => Printed("play vo_welcome"), 2f));
        // The waiting-for-selection line must come between 7.2 and 7.7 s after the welcome line is
        // found.
        EngineHost.Run(7.2f);
        Assert.False(Printed("vo_waiting_for_selection"));
        EngineHost.Run(0.5f);
        Assert.True(Printed("vo_waiting_for_selection"));

        room.HandlePatientButtonPress(0);
        Assert.True(Printed("play vo_boy_broken_ribs"));
        Assert.False(Printed("vo_after_selection"));
        // The picked boy's line plays at once, and the after-selection line follows within 0.7 s.
        EngineHost.Run(0.7f);
        Assert.True(Printed("play vo_after_selection"));
    }
}

public class LaunchCurtainTests : EngineTest
{
    [Fact]
    public void KeptAcrossScenesItOpensAfterAPatientSceneLoadsAndClosesOnRequest()
    {
        Scenes.Install();
        CurtainController curtain = null;
        EngineHost.Build(() => curtain = Curtain());
        EngineHost.Step();
        curtain.ScrollCurtainIn(2f);
        Assert.True(curtain.isShowing);
        Assert.True(Printed("play curtain_close"));

        // The curtain stays closed through freeMemory and opens only after a patient scene loads.
        Application.LoadLevel("freeMemory");
        EngineHost.Run(2f);
        Assert.True(curtain.isShowing);
        Application.LoadLevel("patient_1_proto");
        EngineHost.Run(0.5f);
        Assert.True(Printed("play curtain_open"));
        EngineHost.Run(1.5f);
        Assert.False(curtain.isShowing);
        Assert.Same(curtain, CurtainController.instance);
    }
}

public class LaunchUITests : EngineTest
{
    ControllerUI ui;

    public LaunchUITests()
    {
        EngineHost.Build(() => { Camera(); Toys(); ui = UI(UIState.idle, UIState.titlescreen, UIState.showingInstructionsWithRods); });
        EngineHost.Step();
    }

    /// <summary>
    /// Find returns null for a state not given to UI, and reading mainPanelGO then throws.
    /// </summary>
    GameObject Panel(UIState state) { return ui.UIMenusInfo.Find(m => m.uiState == state).mainPanelGO; }

    [Fact]
    public void ShowMenuShowsTheMatchingPanelAndTheRodReminderFiveSecondsLater()
    {
        ui.ShowMenu(UIState.titlescreen);
        Assert.True(Panel(UIState.titlescreen).activeSelf);
        Assert.False(Panel(UIState.idle).activeSelf);

        ui.ShowMenu(UIState.showingInstructionsWithRods);
        Assert.False(Panel(UIState.titlescreen).activeSelf);
        // The rod instructions panel appears 5 s after ShowMenu. Its reminder rod starts above y
        // 100 and reaches local y 0 one second later.
        EngineHost.Run(4.9f);
        Assert.False(Panel(UIState.showingInstructionsWithRods).activeSelf);
        EngineHost.Run(0.2f);
        Assert.True(Panel(UIState.showingInstructionsWithRods).activeSelf);
        Assert.True(ui.reminderRods[0].transform.localPosition.y > 100);
        EngineHost.Run(1f);
        Assert.Equal(0f, ui.reminderRods[0].transform.localPosition.y, 1);
    }

    [Fact]
    public void LeavingTheRodInstructionsCancelsTheReminder()
    {
        ui.ShowMenu(UIState.showingInstructionsWithRods);
        EngineHost.Run(3f);
        // Switching menus before the 5 s are up keeps the rod instructions panel from appearing.
        ui.ShowMenu(UIState.idle);
        EngineHost.Run(3f);
        Assert.False(Panel(UIState.showingInstructionsWithRods).activeSelf);
        Assert.True(Panel(UIState.idle).activeSelf);
    }
}
