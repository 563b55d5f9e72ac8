using UnityEngine;
using Xunit;
using static LaunchScene;

/// The waiting room from a first launch: title, cuff, mode choice, patients, curtain and voice lines.
public class LaunchWaitingRoomTests : EngineTest
{
    WaitingRoomController room;

    public LaunchWaitingRoomTests()
    {
        GameSettings.beenToWaitingRoom = false;
        BRILELORUtils.OverrideDPI(160f);
        Scenes.Install();
        EngineHost.SceneBuilder = scene =>
        {
            if (scene == "waitingRoom") room = WaitingRoom();
            else if (scene.StartsWith("patient")) { Camera(); Audio(); }
        };
    }

    void Enter(bool modeChosen = true)
    {
        if (modeChosen) PlayerPrefs.SetInt("PlayModeSelected", 1);
        Application.LoadLevel("waitingRoom");
        EngineHost.Step();
        EngineHost.Run(2f);
    }

    void TapTitle() { EngineHost.Tap(new Vector2(1024, 768)); }

    void ReachWaitingRoom()
    {
        Enter();
        TapTitle();
        EngineHost.Run(5f);
    }

    [Fact]
    public void TitleWithTheCurtainClosedThenATapGoesThroughTheCuffToTheWaitingRoom()
    {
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
        Assert.Equal(18.3f, UnityEngine.Camera.main.orthographicSize, 1);
        Assert.False(room.titlescreenElementsContainer.activeSelf);
        Assert.True(ControllerUI.instance.ingameHomeButton2.gameObject.activeSelf);
    }

    [Fact]
    public void WithoutAChosenModeTheTapOpensTheModeChoice()
    {
        Enter(modeChosen: false);
        TapTitle();
        EngineHost.Run(1f);
        Assert.True(ModeSelectionScreen.instance.open);
        Assert.Equal(WaitingRoomController.State.modeSelection, room.currentState);
        Assert.False(Printed("play vo_welcome"));
    }
}
