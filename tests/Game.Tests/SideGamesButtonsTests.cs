/*
 * Runs a game scene's corner buttons and fade manager in the host's player, which builds the world
 * scene through BuildWorld and can load Title from the build list. BuildWorld lines the settings,
 * home and music buttons up at y 3, ties music and home to the settings button, and gives the main
 * camera a looping music source that the fade tests watch. Click taps a button by its x with a
 * mouse press and a release, each followed by a step. The tests assert on the panel's position,
 * button scales, UserSettings, the music volume and printed scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// A game scene's corner buttons (settings cog, music, home) and its fade manager, with the camera's music.
public class SideGamesButtonsTests : EngineTest
{
    InGameSettingsButton settings;
    InGameHomeButton home;
    InGameMusicButton music;
    /// <summary>
    /// The camera's music source, assigned in BuildWorld and started in the constructor.
    /// </summary>
    AudioSource musicSource;
    FadeManager fader;

    /// <summary>
    /// Each button sits at (x, 3, 0) with a box collider, so Click can reach it by x alone.
    /// </summary>
    static GameObject Button(string name, float x)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 3, 0);
        go.AddComponent<BoxCollider>();
        return go;
    }
    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    void BuildWorld()
    {
        var cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        musicSource = cam.gameObject.AddComponent<AudioSource>();
        // 44100 * 60 samples at 44100 Hz make a one-minute clip, set to loop.
        musicSource.clip = AudioClip.Create("music", 44100 * 60, 1, 44100, false);
        musicSource.loop = true;
        var rods = new GameObject("BRILELOR").AddComponent<BRILELORManager>();
        // An empty rod list for the toy manager.
        rods.rods = new List<BRILELORRod>();
        fader = new GameObject("Fade").AddComponent<FadeManager>();
        fader.fade = new Texture2D(1, 1);
        settings = Button("Settings", 4).AddComponent<InGameSettingsButton>();
        settings.cog = Child("Cog", settings.gameObject);
        settings.close = Child("Close", settings.gameObject);
        // The panel tween starts disabled, from (0, 10, 0), with a 0.5 s duration; Panel reads its
        // local position, which is zero while the panel is open.
        settings.settings = new GameObject("Panel").AddComponent<TweenPosition>();
        settings.settings.enabled = false;
        settings.settings.from = new Vector3(0, 10, 0);
        settings.settings.duration = 0.5f;
        music = Button("Music", 0).AddComponent<InGameMusicButton>();
        music.on = Child("On", music.gameObject);
        music.off = Child("Off", music.gameObject);
        music.settingsButton = settings;
        home = Button("Home", 2).AddComponent<InGameHomeButton>();
        home.settingsButton = settings;
        // Home also hides the music button, which the home test sees shrink to zero.
        home.toDisappear = new List<GameObject> { music.gameObject };
    }

    public SideGamesButtonsTests()
    {
        // Runs before each test: enables input, gives the PPI list resource an empty JSON array,
        // registers the two scenes and starts the player. musicSource is set only in BuildWorld,
        // so the Play call needs StartPlayer to have built world first.
        InputManager.inputEnabled = true;
        EngineHost.RegisterResource(BRILELORUtils.PPI_LIST_RESOURCES_PATH, new TextAsset("[]"));
        EngineHost.BuildList.AddRange(new[] { "world", "Title" });
        EngineHost.SceneBuilder = name => { if (name == "world") BuildWorld(); };
        EngineHost.StartPlayer();
        musicSource.Play();
        EngineHost.Step();
    }

    static void Click(float x)
    {
        // Maps the x to 1024 + x * 153.6 and the buttons' y of 3 to 768 + 3 * 153.6; x 4 gives
        // (1638.4, 1228.8).
        EngineHost.MouseDown(new Vector2(1024 + x * 153.6f, 768 + 3 * 153.6f));
        EngineHost.Step();
        EngineHost.MouseUp();
        EngineHost.Step();
    }

    Vector3 Panel { get { return settings.settings.transform.localPosition; } }

    [Fact]
    public void TheCogOpensThePanelWhichClosesFiveSecondsAfterTheLastButtonAndMusicTogglesTheVoiceOver()
    {
        // Two cog clicks leave the panel open after 1.5 s, with the close icon shown and the cog
        // shrunk.
        Click(4);
        Click(4);
        EngineHost.Run(1.5f);
        Assert.Equal(Vector3.zero, Panel);
        Assert.Equal(Vector3.one, settings.close.transform.localScale);
        Assert.Equal(Vector3.zero, settings.cog.transform.localScale);

        bool before = UserSettings.extendedStoryTellingVoiceOverEnabled;
        // The music button flips the extended voice-over setting and its on and off icons.
        Click(0);
        Assert.Equal(!before, UserSettings.extendedStoryTellingVoiceOverEnabled);
        Assert.Equal(!before, music.on.activeSelf);
        Assert.Equal(before, music.off.activeSelf);
        // The panel closes between 4.5 and 5.5 s after that last press, and the cog returns.
        EngineHost.Run(4.5f);
        Assert.Equal(Vector3.zero, Panel);
        EngineHost.Run(1f);
        Assert.Equal(new Vector3(0, 10, 0), Panel);
        Assert.Equal(Vector3.one, settings.cog.transform.localScale);
    }

    [Fact]
    public void HomeShrinksTheButtonsAndFadesToTheTitleKeepingThePanelOpen()
    {
        Click(4);
        EngineHost.Run(0.3f);
        // Home disables its collider at once, shrinks itself and the music button within 1 s, and
        // keeps the panel open.
        Click(2);
        Assert.False(home.GetComponent<Collider>().enabled);
        EngineHost.Run(1f);
        Assert.Equal(Vector3.zero, home.transform.localScale);
        Assert.Equal(Vector3.zero, music.transform.localScale);
        // Title loads between 5.3 and 6.3 s after the home press.
        EngineHost.Run(4f);
        Assert.Equal(Vector3.zero, Panel);
        Assert.False(Printed("[scene] load Title"));
        EngineHost.Run(1f);
        Assert.True(Printed("[scene] load Title"));
    }

    [Fact]
    public void AFadeOutDimsTheCameraAndTheMusicAndLoadsTheLevelOnlyWhenTheFadeEnds()
    {
        // Two fade requests; at 2.5 s the music and the camera fade are both near 0.5.
        FadeManager.FadeOutToNextlevel(0, -1);
        FadeManager.FadeOutToNextlevel(0, "world");
        EngineHost.Run(2.5f);
        Assert.Equal(0.5f, musicSource.volume, 1);
        Assert.Equal(0.5f, iTween.cameraFade.GetComponent<iTween.CameraFadeTexture>().color.a, 1);
        // Title loads only between 4.9 and 5.6 s, with the music silent, and not the world named
        // by the second call.
        EngineHost.Run(2.4f);
        Assert.False(Printed("[scene] load Title"));
        EngineHost.Run(0.7f);
        Assert.Equal(0f, musicSource.volume);
        Assert.True(Printed("[scene] load Title"));
        Assert.Equal("Title", Application.loadedLevelName);
    }

    [Fact]
    public void AFadeManagerSetToFadeMusicInRaisesTheCameraMusicFromSilence()
    {
        // A new FadeManager set to fade music in over 2 s drops the music near silence after one
        // step, raises it to about 0.5 at 1 s and to 1 by 2.1 s.
        var fadeIn = new GameObject("FadeIn").AddComponent<FadeManager>();
        fadeIn.autoFadeMusicIn = true;
        fadeIn.fadeAudioTime = 2;
        EngineHost.Step();
        Assert.True(musicSource.volume < 0.05f);
        EngineHost.Run(1f);
        Assert.Equal(0.5f, musicSource.volume, 1);
        EngineHost.Run(1.1f);
        Assert.Equal(1f, musicSource.volume);
    }
}
