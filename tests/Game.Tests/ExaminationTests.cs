/*
 * Runs the examination scene through EngineHost and checks what it does. Each test builds a list
 * of ExaminationStep entries with Build, moves simulated time forward with Step, Run or RunUntil,
 * and answers through Toy, Finger or touch events. It then checks the scene, the objects it
 * spawns, PlayerPrefs and the lines collected in EngineHost.Printed. Steps run in list order, and
 * currentExaminationStepIndex is the cursor the tests wait on. Play counts are saved under keys
 * built from a step's list position and its word, and they decide which difficulty level and which
 * tray letters a later run starts with. Many Run durations sit just before and just after a delay
 * in the scene, so they pin that delay's value.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Medvedya.SpriteDeformerTools;
using static ExaminationScene;

/// <summary>
/// Tests that need saved play counts write them to PlayerPrefs before Build, because their
/// assertions expect the counts to be read while the scene starts.
/// </summary>
public class ExaminationTests : EngineTest
{
    [Fact]
    public void StartNumbersStepsBuildsVowelsLoadsDifficultyAndRunsStepZero()
    {
        // The word passed to Step becomes difficulty level 0, and adding "pinch" makes a second
        // level.
        ExaminationStep game = Step(ExaminationStepType.GameplayInteraction, InstrumentType.BoneBandage, "tooth");
        game.difficultyLevels.Add(Level("pinch"));
        // The key uses list position 1, where the gameplay step sits behind the intro, not its
        // gameplay number. Marking "tooth" played completes level 0, so the scene must choose
        // level 1.
        PlayerPrefs.SetInt("examination_exam_stepIndex_1_word_tooth_playCount", 1);
        ExaminationScene s = Build(PatientType.Normal, false, AE("aeIntro", 1, 30), game, AE("aeEnd", 1, 10));
        // One frame is enough for step numbering, vowel extraction, the difficulty choice and the
        // start of step 0.
        EngineHost.Step();

        // The after-effect step before any gameplay step gets -1, while the gameplay step and the
        // after-effect behind it both carry 0.
        Assert.Equal(new[] { -1, 0, 0 }, s.exam.examinationSteps.Select(st => st.gameplayStepIndex));
        // "tooth" has two vowels, both o, so the target list holds ToyLetter.O twice.
        Assert.Equal(new[] { ToyLetter.O, ToyLetter.O }, game.difficultyLevels[0].words[0].targetWordToyNrs);
        Assert.Equal(1, game.currentDifficultyIndex);
        // The instrument stays hidden while the intro step runs.
        Assert.False(s.instruments[InstrumentType.BoneBandage].gameObject.activeSelf);
        Assert.Equal(0, s.exam.currentExaminationStepIndex);
        // Step 0's prefab is instantiated, so it appears under Unity's "(Clone)" name.
        Assert.NotNull(GameObject.Find("aeIntro(Clone)"));
    }

    [Fact]
    public void AfterEffectStepTogglesMovesPlaysItsRangeAndAdvancesOnCompleteOrEarlyFrame()
    {
        // aeFirst is given the range 5 to 20, so the frame checked after 0.55 s must be past its
        // start and no later than its end.
        ExaminationStep first = AE("aeFirst", 5, 20), second = AE("aeSecond", 1, 30, 10), last = AE("aeLast", 1, 10);
        FillClips(first);
        GameObject shown = new GameObject("shown"), hidden = new GameObject("hidden");
        // shown starts inactive and hidden starts active, so step 0 must flip both for the
        // assertions to pass.
        shown.SetActive(false);
        first.gameObjectsToEnable.Add(shown);
        first.gameObjectsToDisable.Add(hidden);
        // Camera target (1, 2) with a 0.5 s tween; once it arrives, the camera keeps its z of -10.
        first.camPos = new Vector2(1, 2);
        first.camPosTweenTime = 0.5f;
        ExaminationScene s = Build(PatientType.Normal, false, first, second, last);
        EngineHost.Step();
        AfterEffectAnimation anim = GameObject.Find("aeFirst(Clone)").GetComponent<AfterEffectAnimation>();

        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);
        Assert.True(Printed("Voiceovers2 play patientVOListOnStepStart"));
        Assert.True(Printed("play sfxListOnStepStart"));
        // 0.55 s is just past the 0.5 s tween, and the assistant voiceover is expected only by
        // then, after the patient voiceover and sound that play at step start.
        EngineHost.Run(0.55f);
        Assert.True(Printed("Voiceovers play assistantVOListOnStepStartLoc"));
        Assert.Equal(new Vector3(1, 2, -10), s.cam.transform.position);
        Assert.InRange(anim.currentFrame, 6, 20);

        // Step 0 ends within a second, when its clip sits on its last frame, 20.
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 1f));
        Assert.Equal(20, anim.currentFrame);
        anim = GameObject.Find("aeSecond(Clone)").GetComponent<AfterEffectAnimation>();
        // The second clip's range runs to 30, yet the cursor must reach 2 within 0.1 s of the clip
        // showing frame 20.
        Assert.True(EngineHost.RunUntil(() => anim.currentFrame == 20, 2f));
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 2, 0.1f));
        // Reaching the final step plays the completion sound at once, and the all-better voiceover
        // follows within 2.6 s.
        Assert.True(Printed("play sfxListExaminationCompleted"));
        EngineHost.Run(2.6f);
        Assert.True(Printed("Voiceovers play voListAllBetterLoc"));
    }

    [Fact]
    public void ZoomInShowsTheXrayPanelAndOverlayZoomsTheCameraThenAdvances()
    {
        // The zoom step needs a following step so the cursor can reach 1. aeNext runs 100 frames,
        // so the scene stays on it while the camera zoom is checked.
        ExaminationScene s = Build(PatientType.Normal, false, Step(ExaminationStepType.ZoomInAtExaminationStart), AE("aeNext", 1, 100), AE("aeEnd", 1, 10));
        EngineHost.Step();
        // Before anything moves, the patient looks sad and the tray is parked at its out target.
        Assert.True(s.patient.sadFace.activeSelf);
        Assert.Equal(s.exam.trayTargetOut.position, s.tray.transform.position);

        // By 1.5 s the x-ray panel is on and the scan sound has played, but step 0 is not over.
        EngineHost.Run(1.5f);
        Assert.True(s.exam.xrayPanel.activeSelf);
        Assert.True(Printed("play sfxScanStartList"));
        Assert.Equal(0, s.exam.currentExaminationStepIndex);
        // By 2.7 s x-ray vision is on, the panel sits at its in target and the cursor has moved
        // on. By 4 s the camera has its zoomed size and position, with the size compared to three
        // decimals.
        EngineHost.Run(1.2f);
        Assert.True(s.exam.xRayVision.activeSelf);
        Assert.Equal(s.exam.xrayPanelTargetIn.position, s.exam.xrayPanel.transform.position);
        Assert.Equal(1, s.exam.currentExaminationStepIndex);
        EngineHost.Run(1.3f);
        Assert.Equal(s.exam.camZoomedInSize, s.cam.orthographicSize, 3);
        Assert.Equal(s.exam.camZoomedInPos, (Vector2)s.cam.transform.position);
    }

    /// <summary>
    /// Builds one puzzle followed by two after-effects and runs 2 s, so the tray, word and
    /// instrument have moved in before the test answers.
    /// </summary>
    static ExaminationScene Puzzle(bool withRods, string word = "tooth")
    {
        ExaminationScene s = Build(PatientType.Normal, withRods, Step(ExaminationStepType.GameplayInteraction, InstrumentType.BoneBandage, word), AE("aeNext", 1, 10), AE("aeEnd", 1, 10));
        EngineHost.Run(2f);
        return s;
    }

    [Fact]
    public void WordPuzzleFillsTheBlanksVowelByVowelAndCountsWrongLetters()
    {
        ExaminationScene s = Puzzle(false);
        // Each vowel of the word shows as a placeholder character until it is answered, while the
        // consonants show at once.
        Assert.Equal("t}}th", s.exam.word.text);
        Assert.Equal(s.exam.trayTargetIn.position, s.tray.transform.position);
        Assert.Equal(s.exam.wordTargetIn.position.y, s.exam.word.transform.position.y, 3);
        Assert.True(s.instruments[InstrumentType.BoneBandage].gameObject.activeSelf);
        Assert.True(s.tray.vowelsTray.activeSelf);
        Assert.True(s.tray.shadowOnTopFingerModeTray.activeSelf);
        Assert.True(s.fingers.letters.All(l => l.gameObject.activeSelf));

        // Finger button 1 is not a vowel of "tooth", so it counts a mistake, plays the
        // wrong-answer sound and fills nothing.
        s.Finger(1);
        Assert.Equal(1, s.exam.nbMistakes);
        Assert.True(Printed("play sfxWrongReplyGeneral"));
        Assert.Equal("t}}th", s.exam.word.text);
        // The next test shows a second press 0.22 s after the first is dropped, so these 0.5 s
        // waits keep each press counted.
        EngineHost.Run(0.5f);
        // Button 4 answers o. Each press fills only the first remaining blank, so "tooth" needs
        // two presses.
        s.Finger(4);
        Assert.Equal("to}th", s.exam.word.text);
        EngineHost.Run(0.5f);
        s.Finger(4);
        Assert.Equal("tooth", s.exam.word.text);
        // Once the word is whole, within 0.6 s the vowel tray closes and the instrument is
        // unparented.
        EngineHost.Run(0.6f);
        Assert.False(s.tray.vowelsTray.activeSelf);
        Assert.Null(s.instruments[InstrumentType.BoneBandage].transform.parent);
    }

    [Fact]
    public void ToyLettersAndDebouncedFingerButtonsAnswerAndModeSwitchSwapsTheTray()
    {
        // With rods, the toy-mode tray and its shadow are shown, the finger button at index 3 is
        // hidden and the pickup wait is 2.5 s.
        ExaminationScene s = Puzzle(true);
        Assert.True(s.tray.vowelsTrayToyModeContainer.activeSelf);
        Assert.True(s.tray.shadowOnTop.activeSelf);
        Assert.False(s.fingers.letters[3].gameObject.activeSelf);
        Assert.Equal(2.5f, GameSettings.waitForUserToPickUpInstrumentDuration);
        // Toy 4 fills the first o, just as finger button 4 does.
        Toy(4);
        Assert.Equal("to}th", s.exam.word.text);

        // Turning withRods off and calling OnModeSelected swaps the containers and shadows to
        // finger mode and raises the pickup wait to 3.5 s.
        s.toys.withRods = false;
        s.exam.OnModeSelected();
        Assert.False(s.tray.vowelsTrayToyModeContainer.activeSelf);
        Assert.True(s.tray.vowelsTrayFingerModeContainer.activeSelf);
        Assert.False(s.tray.shadowOnTop.activeSelf);
        Assert.True(s.tray.shadowOnTopFingerModeTray.activeSelf);
        Assert.Equal(3.5f, GameSettings.waitForUserToPickUpInstrumentDuration);

        // A press grows its label past scale 1.4 by 0.22 s. A second press of the same button at
        // that point is ignored, so mistakes stay at 1, and by 0.72 s the label is back at scale
        // 1.
        s.Finger(1);
        EngineHost.Run(0.22f);
        Assert.True(s.fingers.lettersTextMeshes[0].transform.localScale.x > 1.4f);
        s.Finger(1);
        Assert.Equal(1, s.exam.nbMistakes);
        EngineHost.Run(0.5f);
        Assert.Equal(1f, s.fingers.lettersTextMeshes[0].transform.localScale.x, 3);
        s.Finger(4);
        Assert.Equal("tooth", s.exam.word.text);
    }

    [Fact]
    public void InstrumentShakesThenPlaysByItselfAfterTheWait()
    {
        // "cut" has one vowel, so toy 5 (u) completes the word at once and starts the instrument
        // phase.
        ExaminationScene s = Puzzle(true, "cut");
        DoctorInstrument bandage = s.instruments[InstrumentType.BoneBandage];
        Toy(5);
        EngineHost.Run(0.5f);
        // 0.5 s after the answer, the entice rotation controller is tilted away from 0.
        Assert.NotEqual(0f, bandage.enticeRotationController.transform.localEulerAngles.z);
        // At 2.5 s, the toy-mode wait, the instrument has not played yet. By 4.5 s it has moved
        // itself onto the bandage target.
        EngineHost.Run(2f);
        Assert.False(bandage.hasReachedInPosition);
        EngineHost.Run(2f);
        Assert.True(bandage.hasReachedInPosition);
        Assert.Equal(s.exam.bandageTarget.position, bandage.transform.position);
    }

    [Fact]
    public void TouchPausesTheInstrumentAndReachingTheTargetResumesIt()
    {
        // Holding a touch on the instrument stops playback, so after 4 s, past the point where it
        // played by itself in the previous test, it is still where it sat on the tray.
        ExaminationScene s = Puzzle(true, "cut");
        DoctorInstrument bandage = s.instruments[InstrumentType.BoneBandage];
        Toy(5);
        Vector3 onTray = bandage.transform.position;
        EngineHost.TouchDown(0, s.Screen(bandage));
        EngineHost.Run(4f);
        Assert.True(s.exam.playbackStopped);
        Assert.Equal(onTray, bandage.transform.position);

        // Dragging onto the target marks it reached and clears the stop. Releasing then plays the
        // completion sound and spawns the sparkle.
        EngineHost.TouchMove(0, s.Screen(s.exam.bandageTarget));
        EngineHost.Step();
        Assert.True(bandage.hasReachedInPosition);
        Assert.False(s.exam.playbackStopped);
        EngineHost.TouchUp(0);
        EngineHost.Step();
        Assert.True(Printed("play sfxListToolUsageCompleted"));
        Assert.NotNull(GameObject.Find("completeSparkle(Clone)"));
    }

    [Fact]
    public void StepEndRunsOnceSavesProgressReturnsTheInstrumentAndGoesOn()
    {
        ExaminationScene s = Puzzle(true, "cut");
        DoctorInstrument bandage = s.instruments[InstrumentType.BoneBandage];
        // canBeDraggedWhenTargeReached keeps the drag going past the target, so the touch can move
        // over it a second time.
        bandage.canBeDraggedWhenTargeReached = true;
        Vector3 onTray = bandage.transform.position;
        Toy(5);
        EngineHost.TouchDown(0, s.Screen(bandage));
        EngineHost.Step();
        EngineHost.TouchMove(0, s.Screen(s.exam.bandageTarget));
        EngineHost.Step();
        // The second move over the target must not complete the step again, and Assert.Single
        // below counts the completion sound once.
        EngineHost.TouchMove(0, s.Screen(s.exam.bandageTarget) + Vector2.one);
        EngineHost.Step();
        Assert.True(Printed("play sfxListToolUsageCompleted"));
        Assert.NotNull(GameObject.Find("completeSparkle(Clone)"));
        EngineHost.TouchUp(0);
        // Ends the step by hand. Within a second the instrument is back at its tray spot, and once
        // the cursor moves on it is reparented to the tray and hidden.
        s.exam.SetNextExaminationStep();
        EngineHost.Run(1f);
        Assert.Equal(onTray, bandage.transform.position);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 3f));
        Assert.Same(s.tray.transform, bandage.transform.parent);
        // The play count is stored under the step's list position 0 and its word.
        Assert.Equal(1, PlayerPrefs.GetInt("examination_exam_stepIndex_0_word_cut_playCount"));
        Assert.Single(EngineHost.Printed, l => l.Contains("play sfxListToolUsageCompleted"));
        Assert.False(bandage.gameObject.activeSelf);
    }

    [Fact]
    public void ZoomOutReturnsTheCameraAndSmilesThenTheLastStepLeavesForTheWaitingRoom()
    {
        // A zoom step, then the puzzle, then two after-effects. 5 s covers the zoom, so the camera
        // is zoomed in before the answer.
        ExaminationScene s = Build(PatientType.Normal, true, Step(ExaminationStepType.ZoomInAtExaminationStart),
            Step(ExaminationStepType.GameplayInteraction, InstrumentType.BoneBandage, "cut"), AE("aeNext", 1, 10), AE("aeEnd", 1, 10));
        EngineHost.Run(5f);
        Assert.Equal(s.exam.camZoomedInSize, s.cam.orthographicSize, 3);
        Toy(5);
        // Finishing the puzzle moves the cursor to step 2, where the patient smiles, x-ray vision
        // is off and, 1.4 s later, the camera is back at size 5 at the origin.
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 2, 15f));
        Assert.True(s.patient.smileFace.activeSelf);
        Assert.False(s.exam.xRayVision.activeSelf);
        EngineHost.Run(1.4f);
        Assert.Equal(5f, s.cam.orthographicSize, 3);
        Assert.Equal(Vector2.zero, (Vector2)s.cam.transform.position);

        // The last step loads waitingRoom within 10 s, stores 0 as patient 0's last played index
        // and leaves examinationIndex at 1.
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "waitingRoom", 10f));
        Assert.Equal(0, PlayerPrefs.GetInt("patient_0_lastPlayedIndex", -1));
        Assert.True(Printed("play sfxCurtainClose"));
        Assert.Equal(1, GameSettings.examinationIndex);
    }

    [Fact]
    public void HomeButtonLeavesForTheWaitingRoomBehindTheCurtain()
    {
        // TriggerSwitchToWaitingRoom closes the curtain by 2.2 s, but the level only loads between
        // 2.2 s and 2.4 s.
        ExaminationScene s = Puzzle(false);
        s.exam.TriggerSwitchToWaitingRoom();
        EngineHost.Run(2.2f);
        Assert.True(Printed("play sfxCurtainClose"));
        Assert.NotEqual("waitingRoom", Application.loadedLevelName);
        EngineHost.Run(0.2f);
        Assert.Equal("waitingRoom", Application.loadedLevelName);
    }

    [Fact]
    public void SpokenPromptsPlayTheIntroTheWordHalfASecondLaterItsRepeatAndTheExtro()
    {
        // examinationIndex picks the intro and extro clips, so it is set to 1 before Init.
        ExaminationScene s = Puzzle(false, "cut");
        GameSettings.examinationIndex = 1;
        s.vo.Init();
        EngineHost.Run(0.15f);
        Assert.True(Printed("play intro1"));
        // The braces in the word given to PlayVO are not in the clip name. The clip starts between
        // 0.45 s and 0.55 s after the call.
        s.vo.PlayVO("c{u}t");
        EngineHost.Run(0.45f);
        Assert.False(Printed("play vo_cut"));
        EngineHost.Run(0.1f);
        Assert.True(Printed("play vo_cut"));
        // Clearing the log shows that RepeatVO plays the word again at once, without that delay.
        EngineHost.Printed.Clear();
        s.vo.RepeatVO();
        Assert.True(Printed("play vo_cut"));
        // PlayExtroVO returns 2 and plays extro1 at once.
        Assert.Equal(2f, s.vo.PlayExtroVO());
        Assert.True(Printed("play extro1"));
    }

    /// The tongue boy's scene: a tongue with one knot more than the word's letters, and the letters.
    static Tongue TongueBoy(string word, out ExaminationScene s, params ExaminationStep[] before)
    {
        // Steps given in before run ahead of the tongue puzzle, which is followed by two
        // after-effects.
        s = Build(PatientType.TongueBoy, true, before.Concat(new[] { Step(ExaminationStepType.GameplayInteraction, InstrumentType.TongueBoy, word), AE("aeNext", 1, 100), AE("aeEnd", 1, 10) }).ToArray());
        Tongue tongue = null;
        EngineHost.Build(() =>
        {
            tongue = Add<Tongue>("tongue");
            SpriteDeformerStatic deformer = Add<SpriteDeformerStatic>("tongueSprite");
            // Knots are numbered 0 to word.Length, 1.5 apart from x = -3 at y = -2, so "cut" gets
            // knots at -3, -1.5, 0 and 1.5. Each knot gets a renderer and a 2D collider for
            // touches, plus a deform point of the same name.
            for (int k = 0; k <= word.Length; k++)
            {
                TongueKnotController knot = Add<TongueKnotController>("knot" + k, null, new Vector3(-3 + 1.5f * k, -2, 0));
                knot.knotNumber = k;
                knot.spriteDeformerTongue = deformer;
                knot.gameObject.AddComponent<SpriteRenderer>();
                knot.gameObject.AddComponent<BoxCollider2D>();
                deformer.points.Add(new SpritePoint { name = "knot" + k });
                tongue.tongueKnotControllers.Add(knot);
            }
            // Adds one letter per character, with its text, vowel flag and toy id. The tests
            // expect the scene to hang letter i under knot i + 1.
            foreach (char c in word)
            {
                TongueLetter letter = Add<TongueLetter>("letter" + c);
                letter.letterText = c + "";
                letter.textMesh = Add<TMPro.TextMeshPro>("text", letter.transform);
                letter.shadow = Add<SpriteRenderer>("shadow", letter.transform);
                letter.vowel = c.IsVowel();
                letter.toy = VowelsConstants.CharToToyId(c);
                tongue.letters.Add(letter);
            }
        });
        return tongue;
    }

    [Fact]
    public void TongueBoyLettersHangBlankedPopInAndARodRevealsTheMatchingOnesThenAdvancesOnce()
    {
        Tongue tongue = TongueBoy("tooth", out ExaminationScene s);
        EngineHost.Step();
        TongueLetter o = tongue.letters[1];
        // Letter 1 of "tooth" hangs under knot 2. Until found, it shows an underscore, has no
        // shadow and has zero scale.
        Assert.Same(tongue.tongueKnotControllers[2].transform, o.transform.parent);
        Assert.Equal("_", o.textMesh.text);
        Assert.False(o.shadow.enabled);
        Assert.Equal(Vector3.zero, o.transform.localScale);
        // By 2 s every letter has popped to full scale.
        EngineHost.Run(2f);
        Assert.Equal(Vector3.one, tongue.letters[4].transform.localScale);

        // One rod reveals every matching letter at once (both o's here), fills the word and plays
        // the correct sound. The word's voiceover follows by 0.5 s.
        Toy(4);
        Assert.True(tongue.letters.Where(l => l.vowel).All(l => l.found && l.textMesh.text == "o" && l.shadow.enabled));
        Assert.True(Printed("play sfxListCorrectSpellMagBoy"));
        Assert.Equal("tooth", s.exam.word.text);
        EngineHost.Run(0.5f);
        Assert.True(Printed("play vo_tooth"));
        // The step advances within 4 s, and only once, since another second leaves the cursor at
        // 1.
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 4f));
        EngineHost.Run(1f);
        Assert.Equal(1, s.exam.currentExaminationStepIndex);
        Assert.Equal(1, PlayerPrefs.GetInt("examination_exam_stepIndex_0_word_tooth_playCount"));
    }

    [Fact]
    public void DraggingATongueKnotMovesItsDeformPointAndTaps()
    {
        Tongue tongue = TongueBoy("cut", out ExaminationScene s);
        EngineHost.Step();
        TongueKnotController knot = tongue.tongueKnotControllers[1];
        SpritePoint point = knot.spriteDeformerTongue.points[1];
        Vector2 before = point.offset2d;
        // Touching the knot plays the tap sound. Moving the touch 30 pixels up raises the knot
        // above its start y of -2 and shifts the deform point at the same index.
        Vector2 at = s.Screen(knot);
        EngineHost.TouchDown(0, at);
        EngineHost.Step();
        Assert.True(Printed("play sfxListMagBoyTapTongue"));
        EngineHost.TouchMove(0, at + new Vector2(0, 30));
        EngineHost.Step();
        EngineHost.Step();
        Assert.True(knot.transform.position.y > -2f);
        Assert.NotEqual(before, point.offset2d);
    }

    [Fact]
    public void GameManagerTonguePopsTheLettersAfterFiveAndAHalfSeconds()
    {
        // With a 300-frame intro ahead of the puzzle and GameManagerTongue added, the letters are
        // still at zero scale 5.4 s in and at full scale by 6.2 s.
        Tongue tongue = TongueBoy("cut", out ExaminationScene s, AE("aeIntro", 1, 300));
        EngineHost.Build(() => Add<GameManagerTongue>("gameManager"));
        EngineHost.Run(5.4f);
        Assert.Equal(Vector3.zero, tongue.letters[0].transform.localScale);
        EngineHost.Run(0.8f);
        Assert.Equal(Vector3.one, tongue.letters[0].transform.localScale);
    }

    [Fact]
    public void PatientEyesFollowTheCurrentInstrumentBlinkAndFacesSwitch()
    {
        ExaminationScene s = Build(PatientType.Normal, true, Step(ExaminationStepType.GameplayInteraction, InstrumentType.BoneBandage, "cut"), AE("aeNext", 1, 10), AE("aeEnd", 1, 10));
        DoctorInstrument bandage = s.instruments[InstrumentType.BoneBandage];
        Eye eye = null;
        EyeMovement other = null;
        EngineHost.Build(() =>
        {
            s.patient.gameObject.AddComponent<EyesTargetCurrentInstrument>();
            eye = Add<Eye>("eye", s.patient.transform);
            eye.pupil = new GameObject("pupil").transform;
            eye.pupil.SetParent(eye.transform, false);
            other = Add<EyeMovement>("otherEye");
            other.pupil = new GameObject("otherPupil").transform;
            other.pupil.SetParent(other.transform, false);
            other.isActive = true;
            other.radius = 0.2f;
            other.lookTarget = bandage.gameObject;
            // Minimum and maximum blink intervals are both 1 s, so the eyelid timing is fixed.
            other.blinking = new EyeMovement.Blinking { useBlinking = true, blinkMinInterval = 1, blinkMaxInterval = 1, blinkObject = new GameObject("eyelid") };
        });
        // After 2 s, the bandage is the patient's eye target and both pupils have left the centre:
        // the first moved down, the second down and left within its 0.2 radius.
        EngineHost.Run(2f);
        Assert.Same(bandage.transform, s.patient.eyesTarget);
        Assert.True(eye.pupil.localPosition.y < 0);
        Assert.True(other.pupil.localPosition.x < 0 && other.pupil.localPosition.y < 0);

        // The eyelid shows within 1.1 s, hides again within 0.15 s, and shows again within the
        // next second.
        Assert.True(EngineHost.RunUntil(() => other.blinking.blinkObject.activeSelf, 1.1f));
        EngineHost.Run(0.15f);
        Assert.False(other.blinking.blinkObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => other.blinking.blinkObject.activeSelf, 1f));

        // SetFace leaves only the named face active.
        s.patient.SetFace(FaceControl.Face.Worried);
        Assert.True(s.patient.worriedFace.activeSelf);
        Assert.False(s.patient.neutralFace.activeSelf || s.patient.sadFace.activeSelf || s.patient.smileFace.activeSelf);
    }

    [Fact]
    public void ToyHintsAreHiddenAtStart()
    {
        ToysHints hints = null;
        EngineHost.Build(() =>
        {
            hints = Add<ToysHints>("toysHints");
            hints.toys = new[] { Add<SpriteRenderer>("toy", hints.transform).gameObject.AddComponent<AlphaTweenable>() };
        });
        // After one frame, every hint toy is transparent and at scale 1.4.
        EngineHost.Step();
        Assert.Equal(0f, hints.toys[0].GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(Vector3.one * 1.4f, hints.toys[0].transform.localScale);
    }

    [Theory]
    [InlineData(false, true, "o")]
    [InlineData(true, true, "aeiou")]
    [InlineData(true, false, "")]
    public void TrayShowsTheNeededLetterForANewWordAndAllOrNoneForAWordPlayedBefore(bool played, bool withRods, string shown)
    {
        // The rows cover three cases: a new word with rods shows only the needed o, a played word
        // with rods shows all five vowels, and a played word in finger mode shows none. Vowel
        // names end in their letter, so the concatenation spells the letters shown.
        if (played)
            PlayerPrefs.SetInt("examination_exam_stepIndex_0_word_tooth_playCount", 1);
        ExaminationScene s = Build(PatientType.Normal, withRods, Step(ExaminationStepType.GameplayInteraction, InstrumentType.BoneBandage, "tooth"), AE("aeNext", 1, 10), AE("aeEnd", 1, 10));
        EngineHost.Run(1.8f);
        Assert.Equal(shown, string.Concat(s.vowels.vowels.Where(v => v.gameObject.activeSelf).Select(v => v.name.Last())));
    }

    [Fact]
    public void VowelsMustComeInTheWordsOrder()
    {
        // "toe" needs o, then e. Toy 2 gives e, so answering it first is a mistake that fills
        // nothing, and after the o the same toy fills the e.
        ExaminationScene s = Puzzle(true, "toe");
        Toy(2);
        Assert.Equal(1, s.exam.nbMistakes);
        Assert.Equal("t}{", s.exam.word.text);
        Toy(4);
        Assert.Equal("to{", s.exam.word.text);
        Toy(2);
        Assert.Equal("toe", s.exam.word.text);
    }

    [Fact]
    public void MistakesShowTheNeededLetterTheSecondGivesHintsAndTheCountStartsOverEachStep()
    {
        // "cut" at list position 0 counts as played, so every vowel shows at first.
        PlayerPrefs.SetInt("examination_exam_stepIndex_0_word_cut_playCount", 1);
        ExaminationScene s = Build(PatientType.Normal, true, Step(ExaminationStepType.GameplayInteraction, InstrumentType.BoneBandage, "cut"),
            Step(ExaminationStepType.GameplayInteraction, InstrumentType.Cork, "pot"), AE("aeNext", 1, 10), AE("aeEnd", 1, 10));
        EngineHost.Run(5f);
        Assert.True(s.vowels.vowels.All(v => v.gameObject.activeSelf));
        // The first mistake narrows the tray to the needed u, still unrotated. The second sets it
        // wobbling, and the scaffolding voiceover plays within 1.9 s.
        Toy(1);
        Assert.Equal(new[] { "vowelu" }, s.vowels.vowels.Where(v => v.gameObject.activeSelf).Select(v => v.name));
        Assert.Equal(0f, s.vowels.vowels[4].transform.localEulerAngles.z);
        Toy(2);
        Assert.Equal(2, s.exam.nbMistakes);
        Assert.NotEqual(0f, s.vowels.vowels[4].transform.localEulerAngles.z);
        EngineHost.Run(1.9f);
        Assert.True(Printed("play voListScaffoldingInstructionsToyModeOnWrongAnswerLoc"));

        // CompleteCurrentStep ends the puzzle by hand, and the next step starts with the mistake
        // count at 0.
        s.exam.CompleteCurrentStep();
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 3f));
        Assert.Equal(0, s.exam.nbMistakes);
    }

    [Fact]
    public void HintsAfterFiveSecondsWobbleTheNeededLetterAndLightItsFingerButton()
    {
        ExaminationScene s = Puzzle(true);
        // There is no hint at 4.5 s. By 5 s the needed o, index 3 in a-e-i-o-u order, wobbles, and
        // its finger label is opaque while the others stay at half alpha.
        EngineHost.Run(4.5f);
        Assert.Equal(0f, s.vowels.vowels[3].transform.localEulerAngles.z);
        EngineHost.Run(0.5f);
        Assert.NotEqual(0f, s.vowels.vowels[3].transform.localEulerAngles.z);
        Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 1f, 0.5f }, s.fingers.lettersTextMeshes.Select(t => t.color.a));
    }

    [Fact]
    public void DifficultyStaysUntilEveryWordOfTheLevelWasPlayedAndIsRandomOnceAllAre()
    {
        // partly has levels [cut, pot] and [tooth], and all has [cut] and [toe]. The keys mark cut
        // at position 0, and cut and toe at position 1, as played twice. Level 0 of partly is only
        // half played, so it stays; every level of all is completed, so its index is drawn from 0
        // and 1.
        ExaminationStep partly = Step(ExaminationStepType.GameplayInteraction, InstrumentType.BoneBandage, "cut", "pot");
        partly.difficultyLevels.Add(Level("tooth"));
        ExaminationStep all = Step(ExaminationStepType.GameplayInteraction, InstrumentType.Cork, "cut");
        all.difficultyLevels.Add(Level("toe"));
        foreach (string key in new[] { "0_word_cut", "1_word_cut", "1_word_toe" })
            PlayerPrefs.SetInt("examination_exam_stepIndex_" + key + "_playCount", 2);
        Build(PatientType.Normal, true, partly, all, AE("aeNext", 1, 10), AE("aeEnd", 1, 10));
        EngineHost.Step();
        Assert.Equal(0, partly.currentDifficultyIndex);
        Assert.Equal(2, all.difficultyLevels[1].words[0].playCount);
        Assert.True(all.difficultyLevels.All(l => l.completed));
        Assert.InRange(all.currentDifficultyIndex, 0, 1);
    }

    [Fact]
    public void OtherPatientsOnlyZoomTheCameraIn()
    {
        // For this patient the zoom step skips the x-ray panel. Step 1 starts within 1.3 s with
        // the panel still off, and the camera zoom finishes within 2.1 s more.
        ExaminationScene s = Build(PatientType.OutsideProblemsGirl, false, Step(ExaminationStepType.ZoomInAtExaminationStart), AE("aeNext", 1, 100), AE("aeEnd", 1, 10));
        s.exam.xrayPanel.SetActive(false);
        Assert.True(EngineHost.RunUntil(() => s.exam.currentExaminationStepIndex == 1, 1.3f));
        Assert.False(s.exam.xrayPanel.activeSelf);
        EngineHost.Run(2.1f);
        Assert.Equal(s.exam.camZoomedInSize, s.cam.orthographicSize, 3);
        Assert.Equal(s.exam.camZoomedInPos, (Vector2)s.cam.transform.position);
    }

    [Fact]
    public void VowelsTrayOpensOnTheLeftForItsMode()
    {
        ExaminationScene s = Build(PatientType.Normal, false, Step(ExaminationStepType.GameplayInteraction, InstrumentType.BoneBandage, "cut"), AE("aeNext", 1, 10), AE("aeEnd", 1, 10));
        // The position and left target are set before the first frame, so the finger-mode tray
        // opens at the left target, with the left shadow instead of the top one.
        s.exam.vowelsTrayPosition = VowelsTrayPosition.Left;
        s.tray.vowelsTrayTargetInOnLeftFingerMode.localPosition = new Vector3(-5, 1, 0);
        EngineHost.Run(2.3f);
        Assert.Equal(s.tray.vowelsTrayTargetInOnLeftFingerMode.position, s.tray.vowelsTray.transform.position);
        Assert.True(s.tray.shadowOnLeft.activeSelf);
        Assert.False(s.tray.shadowOnTopFingerModeTray.activeSelf);
    }

    [Fact]
    public void MarkingOneInstrumentUnusedLeavesTheUsedOnesShownWhenTheTrayShowsIt()
    {
        // Two gameplay steps with different instruments and no after-effects.
        ExaminationScene s = Build(PatientType.Normal, false, Step(ExaminationStepType.GameplayInteraction, InstrumentType.BoneBandage, "cut"),
            Step(ExaminationStepType.GameplayInteraction, InstrumentType.Scissors, "cut"));
        EngineHost.Step();
        // Marking each instrument unused and showing it, one after the other, must leave both
        // visible.
        s.tray.SetinstrumentUsed(InstrumentType.BoneBandage, false);
        s.tray.ShowInstrument(InstrumentType.BoneBandage);
        s.tray.SetinstrumentUsed(InstrumentType.Scissors, false);
        s.tray.ShowInstrument(InstrumentType.Scissors);
        Assert.True(s.instruments[InstrumentType.BoneBandage].gameObject.activeSelf);
        Assert.True(s.instruments[InstrumentType.Scissors].gameObject.activeSelf);
    }

    [Fact]
    public void InitTouchTakesTheFingerAndShowsItOnALabelWhereThereIsOne()
    {
        Tongue tongue = TongueBoy("cut", out ExaminationScene s);
        EngineHost.Step();
        TongueKnotController knot = tongue.tongueKnotControllers[1];
        // InitTouch stores the finger id, and on an instrument a child TextMesh label, where one
        // exists, shows the id as text.
        knot.InitTouch(2);
        Assert.Equal(2, knot.fingerId);
        DoctorInstrument instrument = s.instruments[InstrumentType.TongueBoy];
        TextMesh label = Add<TextMesh>("label", instrument.transform);
        instrument.InitTouch(3);
        Assert.Equal(3, instrument.fingerId);
        Assert.Equal("3", label.text);
    }
}
