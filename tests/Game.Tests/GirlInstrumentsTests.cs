using UnityEngine;
using Xunit;

public class GirlInstrumentsTests : EngineTest
{
    static readonly Vector3 Mouth = new Vector3(1, 0, 0);

    [Theory, InlineData(false), InlineData(true)]
    public void TongueDepressorHeldTwoSecondsInTheOpenMouthSucceeds(bool automatic)
    {
        TongueDepressorAction action = null;
        var s = GirlScene.Build(InstrumentType.TongueDepressor, "check", g =>
        {
            g.girl.soreThroatMouthClosed = GirlScene.Go("MouthClosed", Mouth);
            g.girl.soreThroatMouthOpen = GirlScene.Go("MouthOpen", Mouth, null, false);
            action = g.girl.tongueDepressorAction = g.Instrument<TongueDepressorAction, TongueDepressor>("Depressor", new Vector3(-6, -4, 0), InstrumentType.TongueDepressor);
            g.girl.tongueDepressorController = action.instrumentController;
            action.canSkipActionWithSuccess = true;
            action.startTarget = GirlScene.Go("DepressorStart", new Vector3(-2, -1, 0)).transform;
            action.front = GirlScene.Go("Front", new Vector3(-5.5f, -4, 0), action.transform).transform;
            action.tweenSequence = GirlScene.Sequence(action.gameObject, (1f, null, null), (3f, null, "FinishAction"));
            action.tweenSequence.steps[0].tweens.Add(new TweenSequence.TweenInfo { objectToMove = action.gameObject, usePosition = true, position = Mouth + new Vector3(-0.5f, 0, 0) });
        });
        s.Use("Check");
        EngineHost.Run(2.2f);
        Assert.Equal(InstrumentController.State.WaitingForInput, action.instrumentController.state);
        Assert.True(s.girl.soreThroatMouthClosed.activeSelf);
        if (automatic)
        {
            EngineHost.Run(2.5f);
            Assert.True(s.girl.soreThroatMouthOpen.activeSelf);
            Assert.Equal(InstrumentController.State.ControlledByAction, action.instrumentController.state);
        }
        else
        {
            s.Press(action.transform.position);
            s.MoveTo(action.transform.position, action.transform.position + new Vector3(2.5f, 1, 0));
            Assert.True(s.girl.soreThroatMouthOpen.activeSelf);
            Assert.False(s.girl.soreThroatMouthClosed.activeSelf);
            s.Hold(action.transform.position, 1.9f);
            Assert.False(action.actionWasSuccessful);
            s.Hold(action.transform.position, 0.2f);
            Assert.True(action.actionWasSuccessful);
            s.Release();
        }
        Assert.True(EngineHost.RunUntil(() => s.Advanced, 6f));
        Assert.Equal(new Vector3(-6, -4, 0), action.transform.position);
        Assert.True(Printed("play patientVO"));
    }
}
