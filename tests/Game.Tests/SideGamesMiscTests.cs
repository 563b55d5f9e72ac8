/*
 * Tests three smaller pieces on their own: the free-memory scene that waits and then loads the
 * target scene, GameTimeout and WaitForSecondsOrUntil running on an InGameCloseButton owner, and
 * CameraZoom with CameraDragger. StartFreeMemory sets the reported system memory, the target scene
 * name and the build list, registers a builder that populates only "freeMemory", and then starts
 * the player. The second test calls EngineHost.Reset between its two start-ups.
 */
using System.Collections;
using UnityEngine;
using Xunit;

/// The free-memory scene, the game timeouts and their wait instructions, the camera zoom.
public class SideGamesMiscTests : EngineTest
{
    void StartFreeMemory(int memory)
    {
        SystemInfo.systemMemorySize = memory;
        GameSettings.targetSceneName = "waitingRoom";
        EngineHost.BuildList.AddRange(new[] { "freeMemory", "waitingRoom" });
        EngineHost.SceneBuilder = name =>
        {
            if (name != "freeMemory") return;
            new GameObject("Controller").AddComponent<freeMemorySceneController>();
            new GameObject("Indicator").AddComponent<ToggleActivityIndicator>().disableOnStart = true;
        };
        EngineHost.StartPlayer();
    }

    [Fact]
    public void TheFreeMemorySceneStopsTheIndicatorAndLoadsTheTargetAfterAWaitForItsMemory()
    {
        // With 1500 MB the indicator is switched off, the scene is still freeMemory at 1.45 s, and
        // the target is loaded by 1.55 s.
        StartFreeMemory(1500);
        EngineHost.Run(1.45f);
        Assert.True(Printed("[device] activity indicator off"));
        Assert.Equal("freeMemory", Application.loadedLevelName);
        EngineHost.Run(0.1f);
        Assert.Equal("waitingRoom", Application.loadedLevelName);
    }

    [Fact]
    public void BigMemoryWaitsAnEighthOfASecondAndSmallMemoryTwo()
    {
        // 2048 MB loads the target within 0.2 s; 512 MB is still waiting at 1.9 s and has loaded
        // by 2.1 s.
        StartFreeMemory(2048);
        EngineHost.Run(0.2f);
        Assert.Equal("waitingRoom", Application.loadedLevelName);
        EngineHost.Reset();
        StartFreeMemory(512);
        EngineHost.Run(1.9f);
        Assert.Equal("freeMemory", Application.loadedLevelName);
        EngineHost.Run(0.2f);
        Assert.Equal("waitingRoom", Application.loadedLevelName);
    }

    [Fact]
    public void ATimeoutFiresEachTimeItsConditionHeldForTheDelayUntilCancelled()
    {
        var owner = new GameObject("Owner").AddComponent<InGameCloseButton>();
        bool holding = true;
        int fired = 0, once = 0;
        // A repeating 1 s timeout whose condition can be switched off, next to a one-shot 0.5 s
        // timeout that is always true.
        GameTimeout timeout = owner.AddTimeout(1f, () => holding, () => fired++, true);
        owner.AddTimeout(0.5f, () => true, () => once++, false);
        // Turning the condition off for one step at 0.8 s restarts the count. At about 1.7 s
        // nothing has fired; it fires once 1 s after the condition held again, and again each
        // further second, until Cancel.
        EngineHost.Run(0.8f);
        holding = false;
        EngineHost.Step();
        holding = true;
        EngineHost.Run(0.9f);
        Assert.Equal(0, fired);
        EngineHost.Run(0.2f);
        Assert.Equal(1, fired);
        EngineHost.Run(1f);
        Assert.Equal(2, fired);
        timeout.Cancel();
        EngineHost.Run(2f);
        Assert.Equal(2, fired);
        // The non-repeating timeout fired only once over the whole run.
        Assert.Equal(1, once);
    }

    [Fact]
    public void WaitForSecondsOrUntilEndsAtTheConditionOrTheTime()
    {
        var owner = new GameObject("Owner").AddComponent<InGameCloseButton>();
        bool done = false;
        float endedEarly = -1, endedLate = -1;
        // Each coroutine records Time.time in end right after the wait finishes.
        IEnumerator Wait(System.Func<bool> until, System.Action end) { yield return new WaitForSecondsOrUntil(2f, until); end(); }
        owner.StartCoroutine(Wait(() => done, () => endedEarly = Time.time));
        owner.StartCoroutine(Wait(() => false, () => endedLate = Time.time));
        EngineHost.Run(0.5f);
        done = true;
        EngineHost.Run(2f);
        // The first wait ends at 0.5 s, when its condition turns true; the other ends at the 2 s
        // limit.
        Assert.Equal(0.5f, endedEarly, 1);
        Assert.Equal(2f, endedLate, 1);
    }

    [Fact]
    public void TheCameraZoomsBetweenItsThreeSizesAndDragsOnlyInNormal()
    {
        var cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.gameObject.AddComponent<CameraDragger>();
        var zoom = cam.gameObject.AddComponent<CameraZoom>();
        EngineHost.Step();

        // MEDIUM zooms to size 12 within 1.1 s and centres 3 units above the target, giving (10,
        // 8, -10) with z kept at -10; dragging in this mode does not move the camera.
        zoom.StartCoroutine(zoom.SetOrthoMode(CameraZoom.ORTHO_MODE.MEDIUM, new Vector3(10, 5, 0)));
        EngineHost.Run(1.1f);
        Assert.Equal(12f, cam.orthographicSize, 2);
        Assert.Equal(new Vector3(10, 8, -10), cam.transform.position);
        EngineHost.MouseDown(new Vector2(1000, 700));
        EngineHost.Step();
        EngineHost.MouseMove(new Vector2(900, 700));
        EngineHost.Step();
        EngineHost.MouseUp();
        Assert.Equal(new Vector3(10, 8, -10), cam.transform.position);

        // CLOSE zooms to size 7 and centres exactly on the target.
        zoom.StartCoroutine(zoom.SetOrthoMode(CameraZoom.ORTHO_MODE.CLOSE, new Vector3(10, 5, 0)));
        EngineHost.Run(1.1f);
        Assert.Equal(7f, cam.orthographicSize, 2);
        Assert.Equal(new Vector3(10, 5, -10), cam.transform.position);

        // NORMAL zooms to size 25 without moving x back to 0. A 100 px drag to the left then moves
        // the camera right by 100 × 25 / 768 ≈ 3.26 units, so x ≈ 13.26.
        zoom.StartCoroutine(zoom.SetOrthoMode(CameraZoom.ORTHO_MODE.NORMAL, Vector3.zero));
        EngineHost.Run(1.1f);
        Assert.Equal(25f, cam.orthographicSize, 2);
        EngineHost.MouseDown(new Vector2(1000, 700));
        EngineHost.Step();
        EngineHost.MouseMove(new Vector2(900, 700));
        EngineHost.Step();
        Assert.Equal(10f + 100 * 25f / 768, cam.transform.position.x, 2);
    }
}
