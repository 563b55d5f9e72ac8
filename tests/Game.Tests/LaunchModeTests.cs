using UnityEngine;
using Xunit;
using static LaunchScene;

/// The mode choice and the unlock screen, as the loading scene holds them.
public class LaunchModeTests : EngineTest
{
    BRILELORManager toys;
    ModeSelectionScreen modes;
    UnlockScreen unlock;
    int chosen;

    public LaunchModeTests()
    {
        BRILELORUtils.OverrideDPI(160f);
        EngineHost.Build(() =>
        {
            Camera();
            Audio();
            toys = Toys();
            modes = ModeChoice();
            unlock = Unlock(toys);
        });
        EngineHost.Step();
        modes.StartCoroutine(modes.GoToScreen(() => chosen++));
        EngineHost.Step();
    }

    static bool Logged(string action) { return Printed("[analytics] event Menu " + action); }

    [Fact]
    public void ToysWhenUnlockedSetRodModeAndCallBackAfterAMoment()
    {
        PlayerPrefs.SetInt("GAME_UNLOCKED", 0);
        Click(modes.buttonToys);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayMode"));
        Assert.True(PlayerPrefs.HasKey("PlayModeSelected"));
        Assert.True(Logged(GAConstants.ACT_CHOOSE_TOY_MODE_UNLOCKED));
        Assert.False(modes.open);
        Assert.True(Printed("play mode_play"));
        EngineHost.Run(0.6f);
        Assert.Equal(0, chosen);
        EngineHost.Run(0.1f);
        Assert.Equal(1, chosen);
    }

    [Fact]
    public void ToysWhenLockedOpenTheUnlockScreenWhoseBackReturnsToTheChoice()
    {
        Click(modes.buttonToys);
        Assert.True(Logged(GAConstants.ACT_CHOOSE_TOY_MODE_LOCKED));
        Assert.False(modes.open);
        Assert.True(unlock.open);
        Assert.True(unlock.back.activeInHierarchy);

        Click(unlock.back);
        Assert.True(Logged(GAConstants.ACT_GIVE_UP_UNLOCK));
        Assert.False(unlock.open);
        Assert.True(modes.open);
        Assert.False(PlayerPrefs.HasKey("PlayModeSelected"));
        EngineHost.Run(1f);
        Assert.Equal(0, chosen);
    }
}
