/*
 * Checks that the game scene's engine, given two examination controllers and an index in
 * GameSettings, activates only the chosen controller, enters the in-game state and starts playing
 * its first step. Exam builds a minimal inactive examination so that activation is left to the
 * engine. EngineHost.Build assembles the scene, and Run advances simulated time before the checks.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static LaunchScene;

/// A patient scene's root with two examinations, each of one After Effects step.
public class LaunchGameSceneTests : EngineTest, System.IDisposable
{
    /// <summary>
    /// GameSettings.examinationIndex is static and the test sets it to 1, so it is put back to 0
    /// after each test so that later tests start from the default.
    /// </summary>
    public void Dispose() { GameSettings.examinationIndex = 0; }

    /// <summary>
    /// Builds an examination with text fields, an inactive tray with an empty instrument list and
    /// three child containers, and one step spanning frames 1 to 30 of a 30-frame composition at
    /// 1/30 s per frame, so the step lasts about one second.
    /// </summary>
    static ExaminationController Exam(string name)
    {
        var exam = Obj(name).AddComponent<ExaminationController>();
        exam.patientType = PatientType.OutsideProblemsGirl;
        exam.word = Obj("word", exam.transform).AddComponent<TMPro.TextMeshPro>();
        exam.wordWithBlanks = Obj("wordWithBlanks", exam.transform).AddComponent<TMPro.TextMeshPro>();
        var tray = Obj("tray", exam.transform);
        tray.SetActive(false);
        exam.tray = tray.AddComponent<DoctorTray>();
        exam.tray.instruments = new List<DoctorInstrument>();
        exam.tray.shadowOnTopFingerModeTray = Obj("shadow", tray.transform);
        exam.tray.vowelsTrayToyModeContainer = Obj("toyVowels", tray.transform);
        exam.tray.vowelsTrayFingerModeContainer = Obj("fingerVowels", tray.transform);
        var anim = Obj("anim", exam.transform).AddComponent<AfterEffectAnimation>();
        anim.composition = new AECompositionTemplate { totalFrames = 30, frameDuration = 1f / 30f };
        exam.examinationSteps = new List<ExaminationStep> { new ExaminationStep {
            afterEffectAnimation = anim, startFrame = 1, endFrame = 30,
            gameObjectsToEnable = new List<GameObject>(), gameObjectsToDisable = new List<GameObject>(), aeGameObjectsToDisable = new List<string>() } };
        // Left inactive so that the assertions show the engine, not this helper, switched the
        // chosen examination on.
        exam.gameObject.SetActive(false);
        return exam;
    }

    [Fact]
    public void StartActivatesOnlyTheChosenExaminationAndStartsIt()
    {
        // Index 1 selects the second of the two examinations built below.
        GameSettings.examinationIndex = 1;
        DoctorGameEngine engine = null;
        EngineHost.Build(() =>
        {
            Camera();
            Toys();
            Audio();
            Voices();
            engine = Obj("DoctorGameEngine").AddComponent<DoctorGameEngine>();
            engine.backgroundGO = Obj("background");
            engine.Examinations = new List<DoctorGameEngine.Examination> {
                new DoctorGameEngine.Examination { examinationController = Exam("exam0") },
                new DoctorGameEngine.Examination { examinationController = Exam("exam1") } };
        });
        EngineHost.Run(0.5f);
        ExaminationController second = engine.Examinations[1].examinationController;
        Assert.False(engine.Examinations[0].examinationController.gameObject.activeSelf);
        Assert.True(second.gameObject.activeSelf);
        Assert.Equal(ApplicationState.ingame, engine.currentApplicationState);
        // Half a second at 30 frames per second, starting from frame 1, gives roughly frame 15;
        // the range of 10 to 20 leaves room for frame timing.
        Assert.InRange(second.examinationSteps[0].afterEffectAnimation.currentFrame, 10, 20);
    }
}
