/*
 * Loads the loading scene through a scene-builder hook and walks through its flow. The bar fills
 * and the play button appears; play opens the mode choice. Choosing finger mode stores the mode,
 * logs one analytics event and moves on to the waiting room.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static LaunchScene;

public class LaunchLoadingTests : EngineTest
{
    LoadingSceneController loading;
    ModeSelectionScreen modes;
    GameObject logo;

    public LaunchLoadingTests()
    {
        Scenes.Install();
        // The builder runs only when "loading" is loaded, so the fields below are set during
        // LoadLevel and the following Step.
        EngineHost.SceneBuilder = scene => { if (scene == "loading") BuildLoading(); };
        Application.LoadLevel("loading");
        EngineHost.Step();
    }

    void BuildLoading()
    {
        Camera();
        Audio();
        Toys();
        modes = ModeChoice();
        Unlock(BRILELORManager.instance);
        loading = Obj("LoadingSceneController").AddComponent<LoadingSceneController>();
        loading.loadingContainer = Obj("container", Obj("loadingParent").transform);
        loading.loadingBar = Obj("bar", loading.loadingContainer.transform);
        loading.playButton = Obj("play", null, 0, -3, true);
        logo = Obj("logo");
        // After play is clicked the logo is expected to be inactive.
        loading.toDisableOnUnlockScreen = new[] { logo, loading.playButton };
    }

    [Fact]
    public void BarFillsThenPlayOpensTheModeChoiceAndAModeActivatesTheNextLevel()
    {
        EngineHost.Step();
        // One step after setup, the bar is at about a tenth of its full width.
        Assert.InRange(loading.loadingBar.transform.localScale.x, 0.1f, 0.11f);
        Assert.False(loading.playButton.activeSelf);

        Assert.True(EngineHost.RunUntil(() => loading.playButton.activeSelf, 1f));
        Assert.Equal(1f, loading.loadingBar.transform.localScale.x);
        Assert.False(loading.loadingContainer.activeSelf);

        Click(loading.playButton);
        Assert.False(logo.activeSelf);
        Assert.True(modes.open);
        Assert.True(modes.buttonFingers.activeInHierarchy);

        // Preset to 1 so that the assertion shows the finger button itself writes 0.
        PlayerPrefs.SetInt("PlayMode", 1);
        Click(modes.buttonFingers);
        Assert.Equal(0, PlayerPrefs.GetInt("PlayMode"));
        Assert.Single(EngineHost.Printed, l => l.Contains("[analytics]") && l.Contains(GAConstants.ACT_CHOOSE_FINGER_MODE));
        // The next level loads between 0.6 and 0.7 s after the mode is chosen.
        EngineHost.Run(0.6f);
        Assert.Equal("loading", Application.loadedLevelName);
        EngineHost.Run(0.1f);
        Assert.Equal("waitingRoom", Application.loadedLevelName);
    }
}
