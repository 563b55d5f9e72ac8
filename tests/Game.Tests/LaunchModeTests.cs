/*
 * Tests for the launch flow: the play-mode choice, the unlock screen, the unlock while in finger
 * mode, and the mode switch button. Each fixture creates its objects with LaunchScene's builders
 * inside EngineHost.Build. It then steps once so the components start, opens the screen under
 * test, and steps again before any input. Clicks are taps at an object's screen position, and a
 * toy is three touches placed at once by PlaceToy. Time is advanced with EngineHost.Run. Results
 * are read from PlayerPrefs, from the sound and analytics lines the host prints, and from the
 * screens' open flags and colliders.
 */
using UnityEngine;
using Xunit;
using static LaunchScene;

/// The mode choice and the unlock screen, as the loading scene holds them.
public class LaunchModeTests : EngineTest
{
    BRILELORManager toys;
    ModeSelectionScreen modes;
    UnlockScreen unlock;
    /// <summary>
    /// Counts calls of the callback given to GoToScreen, so a test can see whether the choice
    /// finished and when.
    /// </summary>
    int chosen;

    public LaunchModeTests()
    {
        // xUnit builds a new instance for every Fact, so each test starts from this freshly built
        // scene.
        EngineHost.Build(() =>
        {
            Camera();
            Audio();
            toys = Toys();
            modes = ModeChoice();
            unlock = Unlock(toys);
        });
        EngineHost.Step();
        // GoToScreen is a coroutine started on the screen itself. The following Step advances it
        // before any click reaches the buttons.
        modes.StartCoroutine(modes.GoToScreen(() => chosen++));
        EngineHost.Step();
    }

    /// <summary>
    /// True when the host printed the analytics line "[analytics] event Menu " followed by the
    /// given action.
    /// </summary>
    static bool Logged(string action) { return Printed("[analytics] event Menu " + action); }

    [Fact]
    public void ToysWhenUnlockedSetRodModeAndCallBackAfterAMoment()
    {
        // The unlock test below checks GAME_UNLOCKED only with HasKey, so storing 0 still stands
        // for unlocked here.
        PlayerPrefs.SetInt("GAME_UNLOCKED", 0);
        Click(modes.buttonToys);
        // Toy mode is stored as PlayMode 1. The locked switch test instead reads 0 after its
        // click.
        Assert.Equal(1, PlayerPrefs.GetInt("PlayMode"));
        Assert.True(PlayerPrefs.HasKey("PlayModeSelected"));
        Assert.True(Logged(GAConstants.ACT_CHOOSE_TOY_MODE_UNLOCKED));
        Assert.False(modes.open);
        Assert.True(Printed("play mode_play"));
        // The callback must not come within 0.6 s of the click but must have come by 0.7 s.
        EngineHost.Run(0.6f);
        Assert.Equal(0, chosen);
        EngineHost.Run(0.1f);
        Assert.Equal(1, chosen);
    }

    [Fact]
    public void ToysWhenLockedOpenTheUnlockScreenWhoseBackReturnsToTheChoice()
    {
        // GAME_UNLOCKED is not set in this test, so the toy button takes the locked path.
        Click(modes.buttonToys);
        Assert.True(Logged(GAConstants.ACT_CHOOSE_TOY_MODE_LOCKED));
        Assert.False(modes.open);
        Assert.True(unlock.open);
        Assert.True(unlock.back.activeInHierarchy);

        // Backing out reopens the choice without storing a mode. The later second of running shows
        // the choice callback never fires.
        Click(unlock.back);
        Assert.True(Logged(GAConstants.ACT_GIVE_UP_UNLOCK));
        Assert.False(unlock.open);
        Assert.True(modes.open);
        Assert.False(PlayerPrefs.HasKey("PlayModeSelected"));
        EngineHost.Run(1f);
        Assert.Equal(0, chosen);
    }
}

/// The title's play-mode screen, whose toy choice while locked goes through the unlock screen.
public class LaunchModeSelectionTests : EngineTest
{
    /// <summary>
    /// Empty Show and Hide let the base ModeSelection logic run without visuals. Toys exposes the
    /// protected ToyButtonClicked to the test.
    /// </summary>
    class Choice : ModeSelection
    {
        protected override void Show() { }
        protected override void Hide() { }
        public void Toys() { ToyButtonClicked(); }
    }

    [Fact]
    public void ToysWhileLockedSetToyPlayOnceTheUnlockIsDone()
    {
        BRILELORManager alternative = null;
        UnlockScreen unlock = null;
        Choice choice = null;
        EngineHost.Build(() =>
        {
            Camera();
            Toys();
            // A second, non-singleton detector becomes the unlock screen's
            // alternativeDetectionManager. Toys are placed on it, while BRILELORManager.instance
            // stays the first one.
            alternative = Toys(singleton: false);
            unlock = Unlock(alternative);
            choice = Obj("choice").AddComponent<Choice>();
        });
        EngineHost.Step();
        int succeeded = 0;
        // Called directly here, unlike ModeSelectionScreen's GoToScreen, which is started as a
        // coroutine.
        choice.GoToScreen(() => succeeded++);
        choice.Toys();
        Assert.True(unlock.open);
        EngineHost.Step();
        // Places toys 3, 2 and 1 in that order, each held 0.1 s and then lifted. The lift after
        // toy 1 also serves as the tap that continues.
        for (int n = 3; n > 0; n--)
        {
            PlaceToy(alternative, n, 160f);
            EngineHost.Run(0.1f);
            LiftToys();
            EngineHost.Run(0.1f);
        }
        Assert.Equal(1, succeeded);
        // The mode lands on the singleton instance, not on the alternative detector the toys were
        // placed on.
        Assert.True(BRILELORManager.instance.toyMode);
    }
}

public class LaunchUnlockTests : EngineTest
{
    BRILELORManager toys;
    UnlockScreen unlock;
    /// <summary>
    /// Count calls of the unlock screen's success and abort callbacks respectively.
    /// </summary>
    int succeeded, aborted;

    public LaunchUnlockTests()
    {
        EngineHost.Build(() =>
        {
            Camera();
            toys = Toys();
            unlock = Unlock(toys);
        });
        EngineHost.Step();
        toys.withRods = true;
        unlock.GoToScreen(() => succeeded++, () => aborted++);
        EngineHost.Step();
    }

    /// <summary>
    /// Places toy n at the given density, holds it 0.1 s, then lifts all three fingers and waits
    /// another 0.1 s unless lift is false.
    /// </summary>
    void Toy(int n, float dpi = 200f, bool lift = true)
    {
        PlaceToy(toys, n, dpi);
        EngineHost.Run(0.1f);
        if (lift) { LiftToys(); EngineHost.Run(0.1f); }
    }

    [Fact]
    public void ToysThreeTwoOneUnlockAndCalibrateThenATapContinues()
    {
        // 200 dpi differs from the 160 dpi that Toys sets. DevicePPI ending up as 200 shows the
        // density is taken from the placed toys.
        Toy(3);
        Assert.True(Printed("play rod3"));
        Toy(2);
        Assert.True(Printed("play rod2"));
        // Toy 1 stays down so that the later LiftToys is what continues past the unlocked state.
        Toy(1, lift: false);
        Assert.True(Printed("play rod1"));
        Assert.True(Printed("[analytics] event Menu " + GAConstants.ACT_UNLOCK_TOYS));
        Assert.True(PlayerPrefs.HasKey("GAME_UNLOCKED"));
        Assert.Equal(200f, PlayerPrefs.GetFloat("DevicePPI"), 1);
        Assert.True(unlock.unlocked.gameObject.activeSelf);
        Assert.Equal(0, succeeded);

        LiftToys(); // the hand leaving the screen ends a tap anywhere
        EngineHost.Step();
        Assert.Equal(1, succeeded);
        Assert.Equal(0, aborted);
    }

    [Fact]
    public void AWrongToyOrTwoToysAreAMistakeAndRestartListensAgain()
    {
        // The sequence starts with toy 3, so toy 2 first is a mistake. After it, even toy 3 is
        // ignored until restart is clicked.
        Toy(2, 160f);
        Assert.True(Printed("play rod_mistake"));
        Assert.True(unlock.restart.activeSelf);
        Toy(3);
        Assert.False(Printed("play rod3"));

        Click(unlock.restart);
        Assert.False(unlock.restart.activeSelf);
        // Waits 0.7 s after restart before placing the next toy.
        EngineHost.Run(0.7f);
        Toy(3);
        Assert.True(Printed("play rod3"));

        EngineHost.Printed.Clear();
        // Toy 2 uses fingers 3 to 5 with its origin at x 300 + 250 * 3 = 1050, so both toys are
        // down at once.
        PlaceToy(toys, 1, 160f);
        PlaceToy(toys, 2, 160f, 3);
        EngineHost.Run(0.1f);
        Assert.True(Printed("play rod_mistake"));
        Assert.False(PlayerPrefs.HasKey("GAME_UNLOCKED"));
    }

    [Fact]
    public void InfoShowsThePopupOfflineAndGoesThroughTheParentGateOnline()
    {
        ControllerPopup popup = null;
        Rentaza.ParentGateController gate = null;
        // A second Build adds the popup, parent gate and web view to the scene already running.
        EngineHost.Build(() =>
        {
            popup = Obj("popup").AddComponent<ControllerPopup>();
            popup.mainPanelGO = Obj("panel", popup.transform);
            popup.closeButtonGO = Obj("close", popup.transform);
            popup.okButtonGO = Obj("ok", popup.transform);
            popup.labelBody = Obj("body", popup.transform).AddComponent<UILabel>();
            popup.panelBG = Obj("bg", popup.transform).AddComponent<UIWidget>();
            gate = Obj("gate").AddComponent<Rentaza.ParentGateController>();
            gate.parentGatePrefab = EngineHost.MakeAsset(Obj("gateView"));
            gate.parentGatePrefab.AddComponent<Rentaza.ParentGateView>();
            var web = Obj("web").AddComponent<ControllerWebView>();
            web.mainPanelGO = Obj("webPanel", web.transform);
            web.headerLabel = Obj("header", web.transform).AddComponent<UILabel>();
        });
        EngineHost.Step();

        // While offline, info shows the popup with the localized connection text and spawns no
        // gate view.
        EngineHost.InternetReachable = false;
        Click(unlock.info);
        Assert.True(popup.mainPanelGO.activeSelf);
        Assert.Equal(Localization.Get("InternetConnectionRequired"), popup.labelBody.text);
        Assert.Null(gate.GetComponentInChildren<Rentaza.ParentGateView>());

        EngineHost.InternetReachable = true;
        Click(unlock.info);
        // Passing the spawned gate makes the web view load moreInfoURL.
        gate.GetComponentInChildren<Rentaza.ParentGateView>().Success();
        Assert.True(Printed("[web] load " + RentazaConstants.instance.moreInfoURL));
    }
}

public class LaunchUnlockInFingerModeTests : EngineTest
{
    [Fact]
    public void ALockedPlayerInFingerModeHoldsToyThreeOnTheUnlockScreenAndTheSequenceGoesOn()
    {
        BRILELORManager alternative = null;
        UnlockScreen unlock = null;
        EngineHost.Build(() =>
        {
            Camera();
            Toys();
            alternative = Toys(singleton: false);
            unlock = Unlock(alternative);
        });
        EngineHost.Step();
        unlock.GoToScreen(() => { }, () => { });
        EngineHost.Step();
        // The singleton stays in finger mode, yet toy 3 on the alternative detector still sounds,
        // and toy 2 then continues the sequence.
        PlaceToy(alternative, 3, 160f);
        EngineHost.Run(0.3f);
        Assert.False(BRILELORManager.instance.toyMode);
        Assert.True(Printed("play rod3"));
        LiftToys();
        EngineHost.Run(0.1f);
        PlaceToy(alternative, 2, 160f);
        EngineHost.Run(0.1f);
        Assert.True(Printed("play rod2"));
    }
}

public class LaunchSwitchTests : EngineTest
{
    SwitchPlayButton button;
    UnlockScreen unlock;

    /// <summary>
    /// Builds the switch button at world (5, -4) with a collider, and its tween target at that same
    /// point. It also places the currentMode and alternativeMode markers at (5, -4) and (6, -4) so
    /// content positions can be compared with them.
    /// </summary>
    void Build()
    {
        EngineHost.Build(() =>
        {
            Camera();
            Audio();
            unlock = Unlock(Toys());
            ModeChoice();
            var go = Obj("SwitchPlayButton", null, 5, -4, true);
            go.AddComponent<AudioSource>();
            go.AddComponent<TweenPosition>().to = new Vector3(5, -4, 0);
            button = go.AddComponent<SwitchPlayButton>();
            button.toysContent = Obj("toys", go.transform);
            button.fingerContent = Obj("fingers", go.transform);
            button.toysContent.AddComponent<UITexture>();
            button.fingerContent.AddComponent<UITexture>();
            button.currentMode = Obj("current", go.transform, 5, -4).transform;
            button.alternativeMode = Obj("alternative", go.transform, 6, -4).transform;
            button.sounds = new System.Collections.Generic.List<AudioClip> { Clip("switch") };
        });
        EngineHost.Step();
    }

    [Fact]
    public void UnlockedAClickFlipsTheModeWithItsAnimationAndSound()
    {
        PlayerPrefs.SetInt("PlayModeSelected", 1);
        PlayerPrefs.SetInt("GAME_UNLOCKED", 0);
        Build();
        // Before any click, toysContent sits at the alternativeMode marker.
        Assert.Equal(button.alternativeMode.position, button.toysContent.transform.position);
        // The collider is checked after 1.3 s of running.
        EngineHost.Run(1.3f);
        Assert.True(button.GetComponent<Collider>().enabled);

        Click(button.gameObject);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayMode"));
        Assert.True(Printed("play switch"));
        EngineHost.Run(1f);
        Assert.Equal(button.currentMode.localPosition, button.toysContent.transform.localPosition);
        Assert.Equal(Color.white, button.toysContent.GetComponent<UITexture>().color);
    }

    [Fact]
    public void UnactivateAndActivateOnlyTurnTheClicksOffAndOn()
    {
        PlayerPrefs.SetInt("PlayModeSelected", 1);
        Build();
        // Unactivate disables the collider only for a while: it is enabled again after 1.3 s.
        SwitchPlayButton.UnactivateInstance();
        Assert.False(button.GetComponent<Collider>().enabled);
        EngineHost.Run(1.3f);
        Assert.True(button.GetComponent<Collider>().enabled);

        // After hiding, Activate brings the button back to local zero with its collider on.
        SwitchPlayButton.HideInstance();
        EngineHost.Run(1.1f);
        SwitchPlayButton.ActivateInstance();
        EngineHost.Run(1.1f);
        Assert.True(button.GetComponent<Collider>().enabled);
        Assert.Equal(Vector3.zero, button.transform.localPosition);
    }

    [Fact]
    public void LockedAClickOpensTheUnlockScreenAndOnlyAChosenModeShowsTheButton()
    {
        PlayerPrefs.SetInt("PlayModeSelected", 1);
        Build();
        EngineHost.Run(1.3f);
        Click(button.gameObject);
        Assert.Equal(0, PlayerPrefs.GetInt("PlayMode"));
        Assert.True(unlock.open);
        Assert.False(button.GetComponent<Collider>().enabled);

        // Rebuilds after an EngineHost reset without setting PlayModeSelected again. The button is
        // expected to start inactive.
        EngineHost.Reset();
        Build();
        Assert.False(button.gameObject.activeSelf);
    }
}
