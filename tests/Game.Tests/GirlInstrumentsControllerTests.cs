/*
 * Checks the InstrumentController rules the girl's instruments share, using the tongue depressor
 * for every case. The cases are when automatic play starts and how a finger held down delays it,
 * how a touch stops an interruptible action and when that action resumes, what follows a
 * successful release with and without skipping, a drop over the tray's hover box, and that only a
 * touch starting on the instrument drags it. Every scene comes from
 * GirlInstrumentsTests.TongueDepressor, which spells the word and then waits 2.2 s, so every
 * timing below counts from when that helper returns.
 */
using UnityEngine;
using Xunit;

/// The InstrumentController rules the girl's instruments rest on, shown on the tongue depressor.
public class GirlInstrumentsControllerTests : EngineTest
{
    static readonly Vector3 Tray = new Vector3(-6, -4, 0);
    /// <summary>
    /// InMouth (0.5, 0, 0) is the same point as the depressor tween's target, Mouth + (-0.5, 0, 0)
    /// in GirlInstrumentsTests, so a drag here holds the instrument where automatic play would
    /// carry it.
    /// </summary>
    static readonly Vector3 InMouth = new Vector3(0.5f, 0, 0);

    /// <summary>
    /// The tweak runs inside scene setup, before the word is spelled, so any field it changes is
    /// already set when the instrument's action starts.
    /// </summary>
    static GirlScene Depressor(out TongueDepressorAction a, System.Action<TongueDepressorAction> tweak)
    {
        return GirlInstrumentsTests.TongueDepressor(out a, tweak);
    }

    [Fact]
    public void AutomaticPlayWaitsTheStartTimeAndAFingerStillDownKeepsDraggingOffForOneAndAQuarterSeconds()
    {
        // Finger 1 goes down at a fixed screen point during setup and is never lifted. Counted
        // from the helper's return, the asserts expect dragging still off at 1.1 s and on by 1.2
        // s, still waiting for input at 2.8 s, and automatic play, with dragging off again, by 3.0
        // s.
        Depressor(out var a, d => { d.timeToWaitForActionAtStart = 3f; EngineHost.TouchDown(1, new Vector2(2000, 1500)); });
        InstrumentController c = a.instrumentController;
        EngineHost.Run(1.1f);
        Assert.False(c.dragging.canDrag);
        EngineHost.Run(0.1f);
        Assert.True(c.dragging.canDrag);
        EngineHost.Run(1.6f);
        Assert.Equal(InstrumentController.State.WaitingForInput, c.state);
        EngineHost.Run(0.2f);
        Assert.Equal(InstrumentController.State.ControlledByAction, c.state);
        Assert.False(c.dragging.canDrag);
    }

    [Fact]
    public void ATouchInterruptsAnInterruptibleActionWhichResumesOnlyAfterTheReleaseTimeUntouched()
    {
        var s = Depressor(out var a, d => d.canBeInterrupted = true);
        InstrumentController c = a.instrumentController;
        // With the default start wait the action is already playing 2 s after the helper returns,
        // so the press 0.3 s later lands on a moving instrument.
        EngineHost.Run(2f);
        Assert.Equal(InstrumentController.State.ControlledByAction, c.state);
        EngineHost.Run(0.3f);
        s.Press(a.transform.position);
        Assert.Equal(InstrumentController.State.BeingDragged, c.state);
        Vector3 stopped = a.transform.position;
        s.Release();
        // Both 0.9 s waits fall inside the release time, so the frozen position and the waiting
        // state are read before the action may resume. The second press and release starts that
        // wait over, and automatic play is back by 3.9 s after it.
        EngineHost.Run(0.9f);
        Assert.Equal(stopped, a.transform.position);
        s.Press(a.transform.position);
        s.Release();
        EngineHost.Run(0.9f);
        Assert.Equal(InstrumentController.State.WaitingAfterDrag, c.state);
        EngineHost.Run(3f);
        Assert.Equal(InstrumentController.State.ControlledByAction, c.state);
        Assert.False(s.Advanced);
        Assert.True(EngineHost.RunUntil(() => s.Advanced, 6f));
    }

    [Fact]
    public void WithoutSkipOnSuccessTheReleaseIsFollowedByAutomaticPlay()
    {
        var s = Depressor(out var a, d => d.canSkipActionWithSuccess = false);
        // A 2.1 s hold at the mouth point passes the two seconds the depressor needs for success.
        // Without skipping, automatic play still takes over 1.1 s after the release.
        s.Drag(a.transform.position, InMouth, 2.1f);
        Assert.True(a.actionWasSuccessful);
        s.Release();
        Assert.Equal(InstrumentController.State.WaitingAfterDrag, a.instrumentController.state);
        EngineHost.Run(1.1f);
        Assert.Equal(InstrumentController.State.ControlledByAction, a.instrumentController.state);
        Assert.True(EngineHost.RunUntil(() => s.Advanced, 8f));
    }

    [Fact]
    public void ReleasedOverTheTrayAfterSuccessItStaysThereAndTheStepMovesOn()
    {
        var s = Depressor(out var a, d =>
        {
            d.instrumentController.removeImmediatelyIfPlacedOnTray = true;
            // The hover box runs from Tray - (2, 1) = (-8, -5) to Tray + (2, 1) = (-4, -3), so the
            // release point Tray + (1, 0.5) = (-5, -3.5) lies inside it.
            d.instrumentController.trayHoverMin = GirlScene.Go("TrayMin", Tray - new Vector3(2, 1, 0)).transform;
            d.instrumentController.trayHoverMax = GirlScene.Go("TrayMax", Tray + new Vector3(2, 1, 0)).transform;
        });
        s.Drag(a.transform.position, InMouth, 2.1f);
        Vector3 onTray = Tray + new Vector3(1, 0.5f, 0);
        s.MoveTo(InMouth, onTray);
        s.Release();
        Assert.Equal(InstrumentController.State.Finished, a.instrumentController.state);
        Assert.True(EngineHost.RunUntil(() => s.Advanced, 2f));
        Assert.Equal(onTray, a.transform.position);
    }

    [Fact]
    public void OnlyATouchThatBeganOnTheInstrumentMovesIt()
    {
        // A 5 s start wait keeps the timed automatic start out of these few drags.
        var s = Depressor(out var a, d => d.timeToWaitForActionAtStart = 5f);
        Vector3 away = new Vector3(3, 3, 0);
        Vector3 onTray = a.transform.position;
        // This drag starts off the instrument, so the instrument must stay exactly where it was.
        s.Drag(away, away + Vector3.right);
        Assert.Equal(onTray, a.transform.position);
        s.Release();
        s.Drag(onTray, onTray + Vector3.up);
        s.Release();
        Vector3 dropped = a.transform.position;
        Assert.True(Vector3.Distance(onTray + Vector3.up, dropped) < 0.01f);
        // This last drag is never released. The state checked after it is still the one left by
        // the second drag's release.
        s.Drag(away, away + Vector3.right);
        Assert.Equal(dropped, a.transform.position);
        Assert.Equal(InstrumentController.State.WaitingAfterDrag, a.instrumentController.state);
    }
}
