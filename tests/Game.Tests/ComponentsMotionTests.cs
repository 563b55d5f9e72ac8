/*
 * Tests for TweenSequence and for the endless and per-frame motion components. MessageLog is the
 * receiver that records the messages a sequence sends by name. Objects are created in
 * EngineHost.Build, time is advanced with Run or Step, and results are read from transforms. Z
 * folds Euler angles into -180..180, and Range samples a value every frame over a span to find how
 * far it swings.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Receives the messages a scene component sends to its event target.
public class MessageLog : MonoBehaviour
{
    /// <summary>
    /// Message names in the order they arrive; Pressed also records its argument.
    /// </summary>
    public List<string> got = new List<string>();
    void Began() { got.Add("Began"); }
    void Done() { got.Add("Done"); }
    void Pressed(int n) { got.Add("Pressed " + n); }
    void click() { got.Add("click"); }
}

/// Tweened sequences and the endless motions built on iTween.
public class ComponentsMotionTests : EngineTest
{
    /// <summary>
    /// localEulerAngles.z runs from 0 to 360. Values above 180 are shifted down, so 350 reads as
    /// -10 and swings around zero keep their sign.
    /// </summary>
    static float Z(Transform t) { float z = t.localEulerAngles.z; return z > 180 ? z - 360 : z; }

    [Fact]
    public void SequenceRunsStepsInOrderAndInterruptStopsThePendingOnes()
    {
        TweenSequence seq = null; GameObject shown = null, mover = null;
        EngineHost.Build(() =>
        {
            shown = new GameObject("shown"); shown.SetActive(false);
            mover = new GameObject("mover"); mover.AddComponent<MessageLog>();
            seq = new GameObject("seq").AddComponent<TweenSequence>();
            // Step 0 sends Began when it starts, shows "shown" and moves mover to x 5. Step 1
            // sends Done when it finishes, hides "shown", turns mover to 90 degrees on z and
            // doubles its scale.
            seq.steps = new List<TweenSequence.StepInfo>
            {
                new TweenSequence.StepInfo { startEvent = "Began", eventTarget = mover, timeToNextStep = 0.5f,
                    objectsToEnable = new List<GameObject> { shown }, objectsToDisable = new List<GameObject>(),
                    tweens = new List<TweenSequence.TweenInfo> { new TweenSequence.TweenInfo { objectToMove = mover, usePosition = true, position = new Vector3(5, 0, 0) } } },
                new TweenSequence.StepInfo { finishedEvent = "Done", eventTarget = mover, timeToNextStep = 0f,
                    objectsToEnable = new List<GameObject>(), objectsToDisable = new List<GameObject> { shown },
                    tweens = new List<TweenSequence.TweenInfo> { new TweenSequence.TweenInfo { objectToMove = mover, useRotation = true, rotation = new Vector3(0, 0, 90), useScale = true, scale = 2 * Vector3.one } } },
            };
        });
        var log = mover.GetComponent<MessageLog>().got;
        seq.Play();
        EngineHost.Run(0.1f);
        Assert.True(shown.activeSelf);
        Assert.Equal(new[] { "Began" }, log);
        // By 1.4 s mover has reached x 5, while "shown" is still visible, so step 1 has not hidden
        // it yet.
        EngineHost.Run(1.3f);
        Assert.Equal(5f, mover.transform.position.x, 3);
        Assert.True(shown.activeSelf);
        // By 2.6 s step 1 has finished: "shown" is hidden, mover is rotated and scaled, and Done
        // is logged after Began.
        EngineHost.Run(1.2f);
        Assert.False(shown.activeSelf);
        Assert.Equal(90f, Z(mover.transform), 1);
        Assert.Equal(2f, mover.transform.localScale.x, 3);
        Assert.Equal(new[] { "Began", "Done" }, log);

        shown.SetActive(true);
        // Starting at index 1 skips step 0, so Began is not sent again and "shown" is hidden
        // within 0.1 s.
        seq.PlayFromIndex(1);
        EngineHost.Run(0.1f);
        Assert.False(shown.activeSelf);
        EngineHost.Run(0.7f);
        // Interrupting during step 1 cancels what remains, so Done is not sent a second time even
        // after 2 s more.
        seq.Interrupt();
        EngineHost.Run(2f);
        Assert.Single(log, "Done");
        // The sequence plays again after Interrupt and sends Began a second time.
        seq.Play();
        EngineHost.Run(0.1f);
        Assert.Equal(2, log.FindAll(s => s == "Began").Count);
    }

    // The extremes one value reaches over some seconds of frames.
    static (float min, float max) Range(System.Func<float> value, float seconds)
    {
        float min = float.MaxValue, max = float.MinValue;
        float end = Time.time + seconds;
        // The loop ends only because each Step advances Time.time. The value is read after each
        // frame, so the first reading already includes one frame of motion.
        while (Time.time < end) { EngineHost.Step(); min = Mathf.Min(min, value()); max = Mathf.Max(max, value()); }
        return (min, max);
    }

    [Fact]
    public void SwingsLoopThroughOnCompleteUntilStopped()
    {
        Wobbly wobbly = null; WanderAround wander = null; ScaleLoop scale = null; RotateInChunks chunks = null;
        EngineHost.Build(() =>
        {
            wobbly = new GameObject("wobbly").AddComponent<Wobbly>();
            wobbly.wobbleAtStart = true;
            wander = new GameObject("wander").AddComponent<WanderAround>();
            wander.wobbleAtStart = true;
            scale = new GameObject("scale").AddComponent<ScaleLoop>();
            scale.wobbleAtStart = true;
            scale.amplitude = 2;
            chunks = new GameObject("chunks").AddComponent<RotateInChunks>();
            chunks.wobbleAtStart = true;
        });
        // Wobbly turns ±20 degrees around z, WanderAround moves ±20 along z, and ScaleLoop with
        // amplitude 2 takes scale z from -2 to 2. RotateInChunks has passed 40 degrees within the
        // 9 s of sampling.
        var w = Range(() => Z(wobbly.transform), 3f);
        Assert.Equal(-20f, w.min, 0); Assert.Equal(20f, w.max, 0);
        var p = Range(() => wander.transform.position.z, 3f);
        Assert.Equal(-20f, p.min, 0); Assert.Equal(20f, p.max, 0);
        var s = Range(() => scale.transform.localScale.z, 3f);
        Assert.Equal(-2f, s.min, 0); Assert.Equal(2f, s.max, 0);
        Assert.True(Mathf.Abs(Z(chunks.transform)) > 40f);

        // After they stop, the three swings settle back to zero (scale z included). RotateInChunks
        // instead holds the angle it had 0.5 s after its stop.
        wobbly.Wobble(false); wander.Wobble(false); scale.Wobble(false); chunks.Rotate(false);
        EngineHost.Run(0.5f);
        float chunkAngle = Z(chunks.transform);
        EngineHost.Run(3f);
        Assert.Equal(0f, Z(wobbly.transform), 2);
        Assert.Equal(0f, wander.transform.position.z, 2);
        Assert.Equal(0f, scale.transform.localScale.z, 2);
        Assert.Equal(chunkAngle, Z(chunks.transform), 2);

        // Calling Wobble(true) again after the object is turned off and on does not stack: the
        // swing still peaks at ±20.
        wobbly.Wobble(true);
        EngineHost.Run(0.2f);
        wobbly.gameObject.SetActive(false);
        wobbly.gameObject.SetActive(true);
        wobbly.Wobble(true);
        w = Range(() => Z(wobbly.transform), 3f);
        Assert.Equal(-20f, w.min, 0); Assert.Equal(20f, w.max, 0);
    }

    [Fact]
    public void SpinsDialsAndFollowersMoveEveryFrame()
    {
        AutoRotate auto = null; Rotate spin = null; PunchScale punch = null; RadialDial dial = null;
        FollowScale follow = null; AlwaysLookAt look = null; Transform target = null;
        EngineHost.Build(() =>
        {
            auto = new GameObject("auto").AddComponent<AutoRotate>();
            // 90 degrees per second on z, so after 1 s the angle is expected between 88 and 90.
            auto.speed = 90; auto.axis = AutoRotate.Axis.Z;
            spin = new GameObject("spin").AddComponent<Rotate>();
            punch = new GameObject("punch").AddComponent<PunchScale>();
            dial = new GameObject("dial").AddComponent<RadialDial>();
            dial.target = 90; dial.isActive = true;
            target = new GameObject("target").transform;
            target.position = new Vector3(0, 0, 10);
            target.localScale = new Vector3(1, 2, 3);
            follow = new GameObject("follow").AddComponent<FollowScale>();
            follow.target = target; follow.multiplier = new Vector3(2, 2, 2);
            look = new GameObject("look").AddComponent<AlwaysLookAt>();
            look.target = target;
            look.transform.position = new Vector3(10, 0, 10);
        });
        EngineHost.Run(1f);
        Assert.InRange(auto.transform.localEulerAngles.z, 88f, 90f);
        // Rotate with its defaults reaches -2 radians, about -114.6 degrees, after 1 s.
        Assert.Equal(-2f * Mathf.Rad2Deg, Z(spin.transform), 0);
        // RadialDial aiming at 90 reads 45 after 1 s, and after 6 s it rests at -90 as read
        // through Z.
        Assert.Equal(45f, Z(dial.transform), 0);
        // FollowScale multiplies the target's scale component by component: (1,2,3) × (2,2,2) =
        // (2,4,6).
        Assert.Equal(new Vector3(2, 4, 6), follow.transform.localScale);
        // Looking from (10,0,10) at (0,0,10) points forward along -x.
        Assert.Equal(-1f, look.transform.forward.x, 3);
        EngineHost.Run(5f);
        Assert.Equal(-90f, Z(dial.transform), 1);
        // PunchScale works through an iTween component on its own object.
        Assert.NotNull(punch.GetComponent<iTween>());
        // stopRotating holds the angle exactly over the following second.
        spin.stopRotating = true;
        float spun = Z(spin.transform);
        EngineHost.Run(1f);
        Assert.Equal(spun, Z(spin.transform));
    }

    [Fact]
    public void SmokeDriftsBackAndForthAndGoesWithItsParentAfterItsLifetime()
    {
        Smoke smoke = null;
        EngineHost.Build(() =>
        {
            var puff = new GameObject("puff");
            smoke = new GameObject("smoke").AddComponent<Smoke>();
            smoke.transform.SetParent(puff.transform);
            smoke.speed = 1f;
        });
        // For the first 7 s the smoke stays at exactly x 0. Over the next 8 s it drifts between -1
        // and 1 at speed 1.
        EngineHost.Run(7f);
        Assert.Equal(0f, smoke.transform.localPosition.x);
        var x = Range(() => smoke.transform.localPosition.x, 8f);
        Assert.Equal(-1f, x.min, 1); Assert.Equal(1f, x.max, 1);
        EngineHost.Run(15.1f);
        // By 30.1 s the smoke has been destroyed; == null uses Unity's overloaded comparison,
        // which is true for a destroyed object.
        Assert.True(smoke == null);
    }
}
