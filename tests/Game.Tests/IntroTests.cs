/*
 * Drives the intro scene on simulated engine time and checks its timeline. The logo shows first,
 * then the animation plays with music, and the game switches to the loading level a fixed delay
 * after the animation ends or after an accepted tap. Each test calls Start before any checks so
 * that the controller exists.
 */
using UnityEngine;
using Xunit;

public class IntroTests : EngineTest
{
    /// <summary>
    /// Installs the scene list, starts the player, then returns the controller that the scene
    /// created, found by type.
    /// </summary>
    IntroSceneController Start()
    {
        Scenes.Install();
        EngineHost.StartPlayer();
        return Object.FindObjectOfType<IntroSceneController>();
    }

    [Fact]
    public void RunsToTheEndAndActivatesLevelOneAfterTheAnimation()
    {
        IntroSceneController intro = Start();
        float completedAt = -1;
        // Records the simulated time at which the animation completes; -1 means not yet, which the
        // RunUntil condition below depends on.
        intro.afterEffectAnimation.addEventListener("animation_complete", () => completedAt = Time.time);

        EngineHost.Run(1.4f);
        Assert.True(Printed("RentazaIntroScene"));
        Assert.True(intro.rentazaLogo.activeSelf);
        Assert.False(intro.afterEffectAnimation.gameObject.activeSelf);

        EngineHost.Run(0.2f);
        Assert.False(intro.rentazaLogo.activeSelf);
        Assert.True(intro.afterEffectAnimation.gameObject.activeSelf);
        Assert.True(intro.audioSource.isPlaying);

        // The switch lands between 2.4 and 2.6 seconds after the animation-complete event: the
        // level is still 0 at 2.4 seconds and is 1, named loading, at 2.6 seconds.
        Assert.True(EngineHost.RunUntil(() => completedAt >= 0, 5f));
        EngineHost.Run(2.4f);
        Assert.Equal(0, Application.loadedLevel);
        EngineHost.Run(0.2f);
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal("loading", Application.loadedLevelName);
    }

    [Fact]
    public void TapAfterOneSecondStopsAndSwitchesOneSecondLater()
    {
        IntroSceneController intro = Start();
        EngineHost.Run(0.5f);
        // A tap at 0.5 s has no effect: 1.5 s later the level is unchanged and the music is still
        // playing.
        EngineHost.Tap(new Vector2(100, 100));
        EngineHost.Run(1.5f);
        Assert.Equal(0, Application.loadedLevel);
        Assert.True(intro.audioSource.isPlaying);

        // The second tap, at 2.0 s, stops the music at once and freezes the animation frame, and
        // the level changes between 0.9 and 1.1 s later.
        EngineHost.Tap(new Vector2(100, 100));
        int frame = intro.afterEffectAnimation.currentFrame;
        Assert.False(intro.audioSource.isPlaying);
        EngineHost.Run(0.9f);
        Assert.Equal(frame, intro.afterEffectAnimation.currentFrame);
        Assert.Equal(0, Application.loadedLevel);
        EngineHost.Run(0.2f);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void SmallMemoryDevicesIgnoreTapsForTwoAndAHalfSeconds()
    {
        // With 512 reported as memory size, a tap at 2.0 s is ignored but a tap at 3.5 s is
        // accepted, and the level switches within 1.1 s.
        SystemInfo.systemMemorySize = 512;
        Start();
        EngineHost.Run(2f);
        EngineHost.Tap(new Vector2(100, 100));
        EngineHost.Run(1.5f);
        Assert.Equal(0, Application.loadedLevel);
        EngineHost.Tap(new Vector2(100, 100));
        EngineHost.Run(1.1f);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void NoMusicWhileSoundEffectsAreOff()
    {
        UserSettings.sfxEnabled = false;
        IntroSceneController intro = Start();
        EngineHost.Run(2f);
        Assert.True(intro.afterEffectAnimation.gameObject.activeSelf);
        Assert.False(intro.audioSource.isPlaying);
        Assert.False(Printed("play intro_music"));
    }
}
