/*
 * Drives game components through EngineHost: each test builds objects inside EngineHost.Build,
 * then feeds mouse or touch input, advances frames with Step or Run, and checks colours,
 * transforms, live object counts, loaded scene names or lines captured in EngineHost.Printed.
 * Tests that press things create the camera from Cam inside their Build, because At converts world
 * points to screen pixels through Camera.main. Count matches a substring against every printed
 * line so far, so its result only grows during a test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// Sprite buttons pressed through the camera, spawners, timers and the demo pieces.
public class ComponentsButtonTests : EngineTest
{
    // The main orthographic camera: 10 world units high, centred on the origin.
    internal static Camera Cam()
    {
        // The MainCamera tag is what lets Camera.main, and so At, find this camera; at z -10 it
        // faces the z = 0 plane where the buttons are placed.
        var cam = new GameObject("cam") { tag = "MainCamera" }.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    /// <summary>
    /// Gives the screen pixel over the world point (x, y, 0), so input sent there lands on whatever
    /// sits at that world spot.
    /// </summary>
    static Vector2 At(float x, float y) { return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)); }
    static int Count(string fragment) { return EngineHost.Printed.Count(l => l.Contains(fragment)); }

    [Fact]
    public void SpriteButtonsGreyOnPressSendTheirIntAndRestoreOnRelease()
    {
        // Declared outside the Build lambda so the assertions after it can reach the objects built
        // inside.
        SimpleButton b3 = null; SimpleButton2D b2 = null; SpriteRenderer child = null; MessageLog log = null;
        EngineHost.Build(() =>
        {
            Cam();
            log = new GameObject("listener").AddComponent<MessageLog>();
            b3 = new GameObject("b3").AddComponent<SimpleButton>();
            b3.eventListenerGO = log.gameObject; b3.methodName = "Pressed"; b3.eventParamInt = 3;
            child = new GameObject("child").AddComponent<SpriteRenderer>();
            // The sprite sits on a child, so the grey and white checks below show that the button
            // tints its child's SpriteRenderer.
            child.transform.SetParent(b3.transform);
            b2 = new GameObject("b2").AddComponent<BoxCollider2D>().gameObject.AddComponent<SimpleButton2D>();
            b2.transform.position = new Vector3(2, 0, 0);
            b2.eventListenerGO = log.gameObject; b2.methodName = "Pressed"; b2.eventParamInt = 2;
            b2.defaultColor = new Color(1, 1, 1, 0.5f);
        });
        EngineHost.MouseDown(At(0, 0));
        EngineHost.Step();
        Assert.Equal(Color.gray, child.color);
        EngineHost.MouseUp();
        EngineHost.Step();
        Assert.Equal(Color.white, child.color);
        EngineHost.TouchDown(0, At(2, 0));
        EngineHost.Step();
        // The pressed colour is defaultColor scaled by grey: (1, 1, 1, 0.5) times (0.5, 0.5, 0.5)
        // in rgb gives (0.5, 0.5, 0.5) while alpha keeps 0.5.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), b2.GetComponent<SpriteRenderer>().color);
        EngineHost.TouchUp(0);
        EngineHost.Step();
        Assert.Equal(new Color(1, 1, 1, 0.5f), b2.GetComponent<SpriteRenderer>().color);
        // With b3 disabled, the tap at (0, 0) sends nothing, so the log holds only the mouse press
        // on b3 and the touch on b2.
        b3.enabled = false;
        EngineHost.Tap(At(0, 0));
        Assert.Equal(new[] { "Pressed 3", "Pressed 2" }, log.got);
    }

    [Fact]
    public void SelectionButtonSoundsAndNoteButtonPlaysOncePerPress()
    {
        SelectionButton select = null; SimpleNotePlayingMultitouchButton2D note = null;
        EngineHost.Build(() =>
        {
            Cam();
            select = new GameObject("select").AddComponent<BoxCollider>().gameObject.AddComponent<SelectionButton>();
            select.sound = ComponentsFrameTests.Clip("pick");
            note = new GameObject("note").AddComponent<PolygonCollider2D>().gameObject.AddComponent<SimpleNotePlayingMultitouchButton2D>();
            note.transform.position = new Vector3(-2, 0, 0);
            note.sound = ComponentsFrameTests.Clip("do");
            note.moveDownOnPress = true;
        });
        EngineHost.MouseDown(At(0, 0));
        EngineHost.Step();
        Assert.Equal(Color.gray, select.GetComponent<SpriteRenderer>().color);
        // The selection sound is logged once as a one-shot on the press itself, before release.
        Assert.Equal(1, Count("select play pick (one-shot)"));
        EngineHost.MouseUp();
        EngineHost.Step();
        Assert.Equal(Color.white, select.GetComponent<SpriteRenderer>().color);

        EngineHost.TouchDown(0, At(-2, 0));
        EngineHost.Run(0.1f);
        // After 0.1 s held, moveDownOnPress has lowered the note 0.0325 units in local y.
        Assert.Equal(-0.0325f, note.transform.localPosition.y, 4);
        // A second finger lands near the note and moves onto it while the first still holds; the
        // count of 1 after both lift shows this adds no second play.
        EngineHost.TouchDown(1, At(-2.1f, 0));
        EngineHost.TouchMove(1, At(-2, 0.1f));
        EngineHost.Run(0.1f);
        EngineHost.TouchUp(0); EngineHost.TouchUp(1);
        // Given 0.6 s after release, the note is back at local y 0.
        EngineHost.Run(0.6f);
        Assert.Equal(1, Count("note play do"));
        Assert.Equal(0f, note.transform.localPosition.y);
        // A later mouse press is a new press, so the count reaches 2.
        EngineHost.MouseDown(At(-2, 0));
        EngineHost.Run(0.2f);
        EngineHost.MouseUp();
        EngineHost.Step();
        Assert.Equal(2, Count("note play do"));
    }

    [Fact]
    public void HangingButtonSwingsWithinEightyDegreesAndWobblesOnRelease()
    {
        Wobbly hang = null;
        EngineHost.Build(() =>
        {
            Cam();
            hang = new GameObject("hang").AddComponent<Wobbly>();
            hang.transform.position = new Vector3(0, 3, 0);
            var button = new GameObject("button").AddComponent<BoxCollider>().gameObject.AddComponent<HangingButton>();
            button.transform.SetParent(hang.transform);
            button.hang = hang;
            button.soundDrag = ComponentsFrameTests.Clip("swish");
        });
        EngineHost.MouseDown(At(0, 0));
        EngineHost.Step();
        // The drag sound plays on the press itself, before any movement.
        Assert.True(Printed("button play swish"));
        EngineHost.MouseMove(At(3, 0));
        EngineHost.Step();
        // The hanging pivot is at (0, 3); the pointer at (3, 0) lies along (3, -3) from it, 45
        // degrees counter-clockwise from straight down, hence z = 45.
        Assert.Equal(45f, hang.transform.eulerAngles.z, 2);
        // Here the pointer is above the pivot's height, past the limit, and the angle stays at its
        // last value of 45 rather than moving to the limit.
        EngineHost.MouseMove(At(3, 3.1f));
        EngineHost.Step();
        Assert.Equal(45f, hang.transform.eulerAngles.z, 2);
        EngineHost.MouseUp();
        EngineHost.Run(0.3f);
        // After release the angle no longer sits at 45 and an iTween component is present, which
        // is the wobble.
        Assert.NotEqual(45f, hang.transform.eulerAngles.z, 0);
        Assert.NotNull(hang.GetComponent<iTween>());
    }

    /// <summary>
    /// Counts the live objects of type T that FindObjectsOfType returns.
    /// </summary>
    static int Alive<T>() where T : Object { return Object.FindObjectsOfType<T>().Length; }

    [Fact]
    public void InstantiatorSpawnsWhileEnabledAndSpawnsDestructThemselves()
    {
        Instantiator here = null, screen = null;
        EngineHost.Build(() =>
        {
            Cam();
            // Made an asset so it is not a scene object; the final count of zero depends on
            // FindObjectsOfType not returning it.
            var prefab = EngineHost.MakeAsset(new GameObject("spark"));
            prefab.AddComponent<SelfDestruct>();
            here = new GameObject("here").AddComponent<Instantiator>();
            here.transform.position = new Vector3(1, 2, 3);
            here.prefab = prefab; here.timeBetweenInstantiations = 1;
            var falling = EngineHost.MakeAsset(new GameObject("drop"));
            falling.AddComponent<BoxCollider>();
            screen = new GameObject("screen").AddComponent<Instantiator>();
            screen.instantiationPlace = Instantiator.Type.OnTheScreen;
            screen.transform.position = new Vector3(0, 4, 0);
            screen.prefab = falling; screen.timeBetweenInstantiations = 10;
            screen.overrideScale = true; screen.scale = 2 * Vector3.one;
        });
        EngineHost.Run(0.5f);
        var spark = Object.FindObjectOfType<SelfDestruct>();
        Assert.Equal(new Vector3(1, 2, 3), spark.transform.position);
        var drop = Object.FindObjectOfType<BoxCollider>().transform;
        // The on-screen spawner picks x at random, so only a range is checked.
        Assert.InRange(drop.position.x, -6.67f, 6.67f);
        // y keeps the spawner's 4, and overrideScale sets the scale to 2.
        Assert.Equal((4f, 2f), (drop.position.y, drop.localScale.x));
        EngineHost.Run(0.7f);
        // At 1.2 s two sparks exist, one per second of spawning; by 1.7 s the first has destroyed
        // itself, which the null check on spark confirms.
        Assert.Equal(2, Alive<SelfDestruct>());
        EngineHost.Run(0.5f);
        Assert.Equal(1, Alive<SelfDestruct>());
        Assert.True(spark == null);
        // Once disabled the spawner stops, and within 3 s every remaining spark has destroyed
        // itself.
        here.enabled = false;
        EngineHost.Run(3f);
        Assert.Equal(0, Alive<SelfDestruct>());
    }

    [Fact]
    public void DemoButtonsDispatchClickAndSwitchBetweenTheTwoScenes()
    {
        EngineHost.BuildList.AddRange(new[] { "New Ocean", "Island Environment", "Other" });
        // Every loaded scene gets a fresh manager and button, so Button.instance refers to the
        // button of the current scene.
        EngineHost.SceneBuilder = name => { new GameObject("manager").AddComponent<ButtonManager>(); new GameObject("button").AddComponent<Button>(); };
        EngineHost.StartPlayer();
        string data = null;
        Button.instance.addEventListener("click", e => data = (string)e.data);
        EngineHost.PressGuiButton("click me");
        EngineHost.Step();
        Assert.Equal("hello", data);
        EngineHost.PressGuiButton("Change Scene");
        // Loads take effect at the end of a frame, so running 0.1 s lets the switch complete
        // before the name is read.
        EngineHost.Run(0.1f);
        Assert.Equal("Island Environment", Application.loadedLevelName);
        EngineHost.PressGuiButton("Change Scene");
        EngineHost.Run(0.1f);
        Assert.Equal("New Ocean", Application.loadedLevelName);
        // Step lets this pending load activate before the button is pressed.
        Application.LoadLevel("Other");
        EngineHost.Step();
        // From a scene that is neither of the two, Change Scene leaves Other loaded.
        EngineHost.PressGuiButton("Change Scene");
        EngineHost.Run(0.1f);
        Assert.Equal("Other", Application.loadedLevelName);
    }

    [Fact]
    public void CubeAlertsTheWebViewDemoWhenItFallsOnTheTarget()
    {
        EngineHost.Build(() =>
        {
            var demo = new GameObject("demo").AddComponent<UniWebDemo>();
            demo.webView = demo.gameObject.AddComponent<UniWebView>();
            var cube = new GameObject("cube").AddComponent<UniWebViewCube>();
            cube.webViewDemo = demo;
            cube.gameObject.AddComponent<BoxCollider>();
            cube.gameObject.AddComponent<Rigidbody>();
            cube.transform.position = new Vector3(3, 3, 0);
            new GameObject("Other").AddComponent<BoxCollider>().transform.position = new Vector3(3, 1.5f, 0);
            new GameObject("Target").AddComponent<BoxCollider>().transform.position = new Vector3(3, -1.5f, 0);
        });
        EngineHost.Run(2f);
        // Exactly one alert starts with the hit time 0.8, and no line contains "again", so the
        // cube reports the target only once.
        Assert.Equal(1, Count("[web] js alert('The cube hit the target after 0.8"));
        Assert.Equal(0, Count("again"));
    }

    [Fact]
    public void WebViewMessageParsesSchemePathAndUnescapedArguments()
    {
        // The query holds a key without a value and a repeated key.
        var m = new UniWebViewMessage("game://open/page/?a=1&b=hello%20world&c&a=2");
        Assert.Equal(("game", "open/page"), (m.scheme, m.path));
        // "c" has no value and is dropped, the later a=2 replaces a=1, and %20 is unescaped to a
        // space.
        Assert.Equal(new Dictionary<string, string> { { "a", "2" }, { "b", "hello world" } }, m.args);
        var bad = new UniWebViewMessage("no scheme");
        // Without "://" the string has no scheme, so path stays null.
        Assert.Null(bad.path);
    }
}
