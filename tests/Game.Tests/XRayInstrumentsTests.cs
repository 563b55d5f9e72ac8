using System;
using UnityEngine;
using Xunit;
using static ExaminationScene;

public class XRayInstrumentsTests : EngineTest
{
    /// One gameplay step for the instrument (word "pinch", answered with the i button) and a closing
    /// After Effects step; `setup` wires what the scene holds for the instrument before the first frame.
    static ExaminationScene Ready<T>(InstrumentType type, Action<ExaminationScene, T> setup) where T : DoctorInstrument
    {
        Kinds[type] = typeof(T);
        ExaminationStep step = Step(ExaminationStepType.GameplayInteraction, type, "pinch");
        FillClips(step);
        step.sfxListOnInstrumentUse = new[] { Clip("sfxUse0"), Clip("sfxUse1") };
        ExaminationScene s = Build(PatientType.Normal, false, step, Extro());
        setup(s, (T)s.instruments[type]);
        EngineHost.Run(2f);
        s.Finger(3);
        EngineHost.Run(0.6f);
        return s;
    }

    /// The closing After Effects step, whose animation the scene holds.
    static ExaminationStep Extro()
    {
        ExaminationStep end = AE("aeEnd", 1, 10);
        end.afterEffectAnimation = Add<AfterEffectAnimation>("extro");
        return end;
    }

    /// The child's finger goes down on the instrument and moves through the world points, a frame each.
    static void Drag(ExaminationScene s, DoctorInstrument d, params Vector2[] points)
    {
        EngineHost.TouchDown(0, s.Screen(d));
        EngineHost.Step();
        foreach (Vector2 p in points)
        {
            EngineHost.TouchMove(0, s.cam.WorldToScreenPoint(p));
            EngineHost.Step();
        }
    }

    static Transform At(string name, Vector3 position, Transform parent = null)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent, false);
        t.position = position;
        return t;
    }

    [Fact]
    public void TweezerAttachesTheWormStretchesItAndPopsItAtTwoAndAQuarter()
    {
        ExaminationScene s = Ready<Tweezer>(InstrumentType.Tweezer, (sc, t) =>
        {
            t.canBeDraggedWhenTargeReached = true;
            t.worm = sc.exam.worm;
            t.worm.transform.position = t.targetIn.position;
            t.worm.AddComponent<Wobbly>();
            t.targetWormHeadphone = t.worm.transform;
            t.tip = At("tip", t.transform.position, t.transform);
            t.wormBottom = new GameObject("wormBottom");
        });
        Tweezer tweezer = (Tweezer)s.instruments[InstrumentType.Tweezer];
        Drag(s, tweezer, new Vector2(2, 0), new Vector2(2.05f, 0));
        Assert.True(tweezer.hasReachedInPosition);
        Assert.True(tweezer.alreadyAttachedWorm);
        Assert.True(Printed("play patientVOListOnInstrumentUse"));
        Assert.True(Printed("sourceSFXLooped play sfxUse0"));

        Drag(s, tweezer, new Vector2(5, 0.1f), new Vector2(5, 0));
        float stretched = tweezer.worm.transform.localScale.x;
        Assert.InRange(stretched, 1.01f, 2.2f);
        for (int i = 0; i < 30 && s.exam.alreadyTriggeredInstrumentActionCompleteEffectThisStep == false; i++)
            Drag(s, tweezer, new Vector2(7, i % 2 * 0.1f));
        Assert.True(tweezer.worm.transform.localScale.x >= 2.25f);
        Assert.True(Printed("play sfxUse1"));
        EngineHost.TouchUp(0);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 5f));
    }
}
