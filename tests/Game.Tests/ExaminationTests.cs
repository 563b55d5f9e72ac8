using System.Linq;
using UnityEngine;
using Xunit;
using static ExaminationScene;

public class ExaminationTests : EngineTest
{
    [Fact]
    public void StartNumbersStepsBuildsVowelsLoadsDifficultyAndRunsStepZero()
    {
        ExaminationStep game = Step(ExaminationStepType.GameplayInteraction, InstrumentType.BoneBandage, "tooth");
        game.difficultyLevels.Add(Level("pinch"));
        PlayerPrefs.SetInt("examination_exam_stepIndex_1_word_tooth_playCount", 1);
        ExaminationScene s = Build(PatientType.Normal, false, AE("aeIntro", 1, 30), game, AE("aeEnd", 1, 10));
        EngineHost.Step();

        Assert.Equal(new[] { -1, 0, 0 }, s.exam.examinationSteps.Select(st => st.gameplayStepIndex));
        Assert.Equal(new[] { ToyLetter.O, ToyLetter.O }, game.difficultyLevels[0].words[0].targetWordToyNrs);
        Assert.Equal(1, game.currentDifficultyIndex);
        Assert.False(s.instruments[InstrumentType.BoneBandage].gameObject.activeSelf);
        Assert.Equal(0, s.exam.currentExaminationStepIndex);
        Assert.NotNull(GameObject.Find("aeIntro(Clone)"));
    }
}
