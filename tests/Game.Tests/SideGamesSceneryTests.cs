/*
 * Each test builds only the few objects one scenery component works on and checks that component's
 * visible effect: looping scenery, the crab, the glowing disc, door animation types, deactivation
 * of far objects, the detection blocker, the peekaboo fish and the velocity tracker. Obj places a
 * plain object at (x, 0, 0) under an optional parent. MainCamera tags a camera so the components
 * that look for the main camera find it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// The world's scenery pieces, each in the few objects it works on.
public class SideGamesSceneryTests : EngineTest
{
    static GameObject Obj(string name, float x = 0, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, 0, 0);
        return go;
    }

    static Camera MainCamera()
    {
        var cam = Obj("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        return cam;
    }

    [Fact]
    public void LoopingSceneryFollowsTheTargetAndWrapsByTheAreaSize()
    {
        Transform sub = null;
        LoopingElement rock = null, weed = null;
        MeshRenderer sea = null;
        EngineHost.Build(() =>
        {
            sub = Obj("Submarine").transform;
            var env = Obj("Environment").AddComponent<LoopingEnvironment>();
            env.target = sub;
            env.loopingAreaSize = 100;
            rock = Obj("Rock", 0).AddComponent<LoopingElement>();
            weed = Obj("Weed", 0).AddComponent<LoopingElement>();
            weed.parallaxFactor = 0.5f;
            sea = Obj("Sea").AddComponent<MeshRenderer>();
            sea.gameObject.AddComponent<LoopingBackgroundMesh>().parallaxFactor = 0.1f;
        });
        EngineHost.Step();
        // After six steps of 10 the submarine is at x = 60. The plain element has wrapped to 100,
        // the half-parallax one sits at 70, and the mesh is at -60 with a texture offset of 6 (60
        // × 0.1). Moving the submarine to -20 brings the plain element back to 0.
        for (int i = 0; i < 6; i++) { sub.position += new Vector3(10, 0, 0); EngineHost.Step(); }
        Assert.Equal(100f, rock.transform.position.x, 3);
        Assert.Equal(70f, weed.transform.position.x, 3);
        Assert.Equal(-60f, sea.transform.position.x, 3);
        Assert.Equal(6f, sea.material.mainTextureOffset.x, 3);
        sub.position = new Vector3(-20, 0, 0);
        EngineHost.Step();
        Assert.Equal(0f, rock.transform.position.x, 3);
    }

    [Fact]
    public void TheCrabSlidesOutAndSnapsWhenTheSubmarineComesAndOnlyThen()
    {
        Crab crab = null;
        GameObject sub = null, fish = null;
        EngineHost.Build(() =>
        {
            crab = Obj("Crab", 10).AddComponent<Crab>();
            crab.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            crab.legs = new[] { Obj("Leg", 10, crab.transform).AddComponent<Wobbly>() };
            crab.clawL = Obj("ClawL", 10, crab.transform).AddComponent<RotationTweenable>();
            crab.clawR = Obj("ClawR", 10, crab.transform).AddComponent<RotationTweenable>();
            fish = Obj("Fish", 20);
            sub = Obj("Submarine", 30);
            foreach (GameObject mover in new[] { fish, sub })
            {
                mover.AddComponent<BoxCollider>();
                mover.AddComponent<Rigidbody>().isKinematic = true;
            }
            sub.layer = LayerMask.NameToLayer("Submarine");
        });
        // A fish entering the crab's trigger does not move it.
        fish.transform.position = new Vector3(10, 0, 0);
        EngineHost.Run(1f);
        Assert.Equal(10f, crab.transform.position.x);
        fish.transform.position = new Vector3(20, 0, 0);
        // Once the submarine arrives, the crab slides to x = 5 within 1.4 s with its claws opened
        // about 30 to 40 degrees each way (320 to 330 degrees is -40 to -30). About 2.5 s later it
        // is back at 10 with its claws closed.
        sub.transform.position = new Vector3(10, 0, 0);
        EngineHost.Run(1.4f);
        Assert.Equal(5f, crab.transform.position.x, 2);
        Assert.InRange(crab.clawR.transform.eulerAngles.z, 30f, 40f);
        Assert.InRange(crab.clawL.transform.eulerAngles.z, 320f, 330f);
        EngineHost.Run(2.5f);
        Assert.Equal(10f, crab.transform.position.x, 2);
        Assert.Equal(0f, crab.clawR.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void TheGlowingDiscTogglesItsGlowsEveryTwoOrThreeSeconds()
    {
        SpriteRenderer center = null, tentacles = null;
        EngineHost.Build(() =>
        {
            var disc = Obj("Disc").AddComponent<GlowingDisc>();
            center = Obj("Center Glow", 0, disc.transform).AddComponent<SpriteRenderer>();
            tentacles = Obj("Tentacles Glow", 0, disc.transform).AddComponent<SpriteRenderer>();
        });
        EngineHost.Step();
        // Both glows are made transparent after the first step. The first toggle comes at 2 s or 3
        // s, and 1.6 s later the alphas are 1 and 2. The next toggle comes one interval later and
        // fades both back to 0.
        center.color = tentacles.color = new Color(1, 1, 1, 0);
        Assert.True(EngineHost.RunUntil(() => center.color.a > 0, 4f));
        float interval = Time.time;
        Assert.True(Mathf.Abs(interval - 2) < 0.05f || Mathf.Abs(interval - 3) < 0.05f);
        EngineHost.Run(1.6f);
        Assert.Equal(1f, center.color.a, 2);
        Assert.Equal(2f, tentacles.color.a, 2);
        Assert.True(EngineHost.RunUntil(() => center.color.a < 1, 4f));
        Assert.True(Mathf.Abs(Time.time - 2 * interval) < 0.05f);
        EngineHost.Run(1.6f);
        Assert.Equal(0f, center.color.a, 2);
        Assert.Equal(0f, tentacles.color.a, 2);
    }

    [Fact]
    public void OnlyTheTwoAfterEffectsTypesMakeADoorAnAfterEffectsAnimation()
    {
        var door = Obj("Door").AddComponent<BaseDoorObject>();
        var types = new[] { BaseDoorObject.ANIM_TYPE.UNITY, BaseDoorObject.ANIM_TYPE.AE_ELEVATOR, BaseDoorObject.ANIM_TYPE.AE_TURTLE };
        // Of the three types, only the two AE ones count as an After Effects animation.
        Assert.Equal(new[] { false, true, true }, types.Select(t => { door.AnimationType = t; return door.IsAEAnimation; }));
        // With no animation playing, the current animation text is "NULL".
        Assert.Equal("NULL", door.GetCurrentAnimationText());
    }

    /// <summary>
    /// The debug toggle's labels, with the line breaks they are drawn with.
    /// </summary>
    const string Enable = "Enable\n disactivation\n optim", Disable = "Disable\n disactivation\n optim";

    [Fact]
    public void FarObjectsSwitchOffAfterTheSafetyDelayOnlyWhileTheDebugToggleIsOn()
    {
        Camera cam = null;
        GameObject fish = null;
        EngineHost.Build(() =>
        {
            cam = MainCamera();
            fish = Obj("Fish", 150);
            fish.SetActive(false);
            Obj("Watcher").AddComponent<UnactivateWhenFar>().targetIfExternal = fish;
        });
        EngineHost.Step();
        Assert.True(fish.activeSelf);
        Assert.Contains("button: " + Enable, EngineHost.GuiDrawn);
        // After Enable, the fish stays on at 0.4 s and is off by 0.6 s.
        EngineHost.PressGuiButton(Enable);
        EngineHost.Run(0.4f);
        Assert.True(fish.activeSelf);
        EngineHost.Run(0.2f);
        Assert.False(fish.activeSelf);

        // A 0.3 s visit of the camera followed by 0.5 s away leaves the fish off, while 0.6 s with
        // the camera near turns it on.
        cam.transform.position = new Vector3(100, 0, 0);
        EngineHost.Run(0.3f);
        cam.transform.position = Vector3.zero;
        EngineHost.Run(0.5f);
        Assert.False(fish.activeSelf);
        cam.transform.position = new Vector3(100, 0, 0);
        EngineHost.Run(0.6f);
        Assert.True(fish.activeSelf);

        cam.transform.position = Vector3.zero;
        // After Disable the fish stays on even with the camera away for 1 s.
        EngineHost.PressGuiButton(Disable);
        EngineHost.Run(1f);
        Assert.True(fish.activeSelf);
    }

    [Fact]
    public void PressingTheDetectionBlockerTapsTheSceneSoItsFingerIsNoToy()
    {
        var found = new List<int>();
        EngineHost.RegisterResource(BRILELORUtils.PPI_LIST_RESOURCES_PATH, new TextAsset("[]"));
        InputManager.inputEnabled = true;
        EngineHost.Build(() =>
        {
            MainCamera().transform.position = new Vector3(0, 0, -10);
            var rods = Obj("BRILELOR").AddComponent<BRILELORManager>();
            rods.rods = Enumerable.Range(1, 5).Select(n => new BRILELORRod(n)).ToList();
            rods.OnRodsDetected += list => found.Add(list[0].rod.number);
            Obj("Blocker").AddComponent<BoxCollider>().gameObject.AddComponent<UnactivateDetection>();
        });
        // A touch on the blocker at the screen centre turns input off while held and back on at
        // release. A tap elsewhere right after is not reported as a rod; about 1 s later a single
        // held finger is reported as rod 1.
        EngineHost.TouchDown(0, new Vector2(1024, 768));
        EngineHost.Run(0.5f);
        Assert.False(InputManager.inputEnabled);
        EngineHost.TouchUp(0);
        EngineHost.Step();
        Assert.True(InputManager.inputEnabled);
        EngineHost.Tap(new Vector2(100, 100));
        EngineHost.Run(0.2f);
        Assert.Empty(found);
        EngineHost.Run(1f);
        EngineHost.TouchDown(0, new Vector2(100, 100));
        EngineHost.Run(0.2f);
        Assert.Equal(new[] { 1 }, found);
    }

    [Fact]
    public void APeekabooFishStartsItsAnimationEveryFrameAndAVelocityTrackerMeasuresPerFrame()
    {
        // Each of the three steps logs the fish behaviour once. The tracker's delta is the 0.1
        // moved per step, and its velocity of 6 matches 0.1 per step over a 1/60 s step.
        PeekabooBehavior.CreateComponent(Obj("Fish"), PeekabooBehavior.PeekBehavior.FISH);
        var tracker = Obj("Sub").AddComponent<VelocityTracker>();
        for (int i = 0; i < 3; i++) { tracker.transform.position += new Vector3(0.1f, 0, 0); EngineHost.Step(); }
        Assert.Equal(3, EngineHost.Logs.Count(l => l == "In FISH Behavior"));
        Assert.Equal(0.1f, tracker.delta.x, 4);
        Assert.Equal(6f, tracker.velocity.x, 3);
    }
}
