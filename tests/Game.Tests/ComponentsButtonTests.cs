using System.Linq;
using UnityEngine;
using Xunit;

/// Sprite buttons pressed through the camera, spawners, timers and the demo pieces.
public class ComponentsButtonTests : EngineTest
{
    // The main orthographic camera: 10 world units high, centred on the origin.
    internal static Camera Cam()
    {
        var cam = new GameObject("cam") { tag = "MainCamera" }.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    static Vector2 At(float x, float y) { return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)); }
    static int Count(string fragment) { return EngineHost.Printed.Count(l => l.Contains(fragment)); }

    [Fact]
    public void SpriteButtonsGreyOnPressSendTheirIntAndRestoreOnRelease()
    {
        SimpleButton b3 = null; SimpleButton2D b2 = null; SpriteRenderer child = null; MessageLog log = null;
        EngineHost.Build(() =>
        {
            Cam();
            log = new GameObject("listener").AddComponent<MessageLog>();
            b3 = new GameObject("b3").AddComponent<SimpleButton>();
            b3.eventListenerGO = log.gameObject; b3.methodName = "Pressed"; b3.eventParamInt = 3;
            child = new GameObject("child").AddComponent<SpriteRenderer>();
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
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), b2.GetComponent<SpriteRenderer>().color);
        EngineHost.TouchUp(0);
        EngineHost.Step();
        Assert.Equal(new Color(1, 1, 1, 0.5f), b2.GetComponent<SpriteRenderer>().color);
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
        Assert.Equal(1, Count("select play pick (one-shot)"));
        EngineHost.MouseUp();
        EngineHost.Step();
        Assert.Equal(Color.white, select.GetComponent<SpriteRenderer>().color);

        EngineHost.TouchDown(0, At(-2, 0));
        EngineHost.Run(0.1f);
        Assert.Equal(-0.0325f, note.transform.localPosition.y, 4);
        EngineHost.TouchDown(1, At(-2.1f, 0));
        EngineHost.TouchMove(1, At(-2, 0.1f));
        EngineHost.Run(0.1f);
        EngineHost.TouchUp(0); EngineHost.TouchUp(1);
        EngineHost.Run(0.6f);
        Assert.Equal(1, Count("note play do"));
        Assert.Equal(0f, note.transform.localPosition.y);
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
        Assert.True(Printed("button play swish"));
        EngineHost.MouseMove(At(3, 0));
        EngineHost.Step();
        Assert.Equal(45f, hang.transform.eulerAngles.z, 2);
        EngineHost.MouseMove(At(3, 3.1f));
        EngineHost.Step();
        Assert.Equal(45f, hang.transform.eulerAngles.z, 2);
        EngineHost.MouseUp();
        EngineHost.Run(0.3f);
        Assert.NotEqual(45f, hang.transform.eulerAngles.z, 0);
        Assert.NotNull(hang.GetComponent<iTween>());
    }
}
