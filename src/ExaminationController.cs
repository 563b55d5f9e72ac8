using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnionAssets.FLE;

#pragma warning disable 618

public class ExaminationController : MonoBehaviour {

  private Vector3 currentToolOnTrayPos;
  private float currentToolOnTrayZRotation;
  private bool alreadyTriggeredCongratsOnCorrectAnswerVO = false;

  bool allowStoppingAnimExecution = false;
  [HideInInspector]
  public bool allowContinuingAnimExecution = false;
  [HideInInspector]
  public int currentToolAnimStepIndex = 0;
  [HideInInspector]
  public bool userStartedDraggingInstrumentFromTray = false;
  [HideInInspector]
  public bool playbackStopped = false;
  
  [HideInInspector]
  public float timeFingerModeButtonsWereLastUsed = 0f;
  
  ToyAction currentInstrumentAction = null;
  IEnumerator currentInstrumentActionAsIEnumerator = null;
  string currentInstrumentActionAsString = null;
  
  List<ToyLetter> unusedToysLetters = null;
  [HideInInspector]
  public bool wasLetterAlreadyUsedThisExaminationStep = false;

  float timeAtWhichExtroVOIsCompleted = 0f;

  public DoctorInstrument clamp;
  [HideInInspector]
  public Forceps forceps;
  
  public bool useXrayVisionBodyOverlay = true;
  public PatientType patientType = PatientType.Normal;
  public bool allowPlacingToysInAnyOrder = false;
  
  protected int chosenWordIndex = 0;
  protected int chosenDifficultyLevel = 0;
  protected ToyAction actionForThisStep = null;
  protected int subStepIndex = 0;

  [HideInInspector]
  public List<int> usedLetters = null;
 
  public string displayName = string.Empty;
  public List<ExaminationStep> examinationSteps = new List<ExaminationStep>();

  public ExaminationStep currentExaminationStep {
    get { return GetCurrentExaminationStep(); }
  }
  
  public DoctorInstrument currentInstrument {
    get {
      DoctorInstrument result = null;
      if (currentExaminationStep != null) {
        result = currentExaminationStep.instrument;
      }
      return result;
    }
  }
  
  public ExaminationStep NextExaminationStep {
    get {
      return examinationSteps[currentExaminationStepIndex + 1];
    }
  }

  [HideInInspector]
  public int currentExaminationStepIndex = 0;
  int examinationStepIndexWhenStartingAction = 0;

  public AfterEffectAnimation currentAfterEffectAnimation;
  private AfterEffectAnimation previousAfterEffectAnimation;
  private bool hasUsedThermometer = false;
  private bool waitingForUserInputRightNow = false;
  
  public ExaminationStep GetCurrentExaminationStep() {
    ExaminationStep result = null;
    if (currentExaminationStepIndex <= examinationSteps.Count - 1) {
      result = examinationSteps[currentExaminationStepIndex];
    }
    return result;
  }

  public FaceControl magBoyFaceControl;
  public List<SpriteRenderer> AEOverrideInRenderers = new List<SpriteRenderer>();
  public Transform magazineFrontTransform;
  public Transform magazineBackTransform;
  public Transform magazineBackDarkTransform;
  public Transform magazineBackPages;

  public VowelsTrayPosition vowelsTrayPosition = VowelsTrayPosition.Top;
  private bool isFirstTimeSettingLabelForTongueBoy = true;
  string ReplaceAll(string input, char target) {
    System.Text.StringBuilder builder = new System.Text.StringBuilder(input.Length);

    for (int i = 0; i < input.Length; i++) {
      builder.Append(target);
    }

    return builder.ToString();
  }
  
  /// <summary>
  /// Builds each word's ordered vowel list from its text, for every difficulty level of every
  /// gameplay step. Vowels are kept in the order they appear in the word, not grouped by letter.
  /// Example: "pinch" gives [I] and "tooth" gives [O, O]. Consonants are kept as None in a
  /// same-length buffer and dropped at the end. The lookup only matches lowercase vowels.
  /// </summary>
  void PopulateNeededToyLetterList() {
    ExaminationStep step = null;
    DifficultyLevel difficultyLevel = null;
    MainWordInfo wordInfo = null;
    bool difficultyLevelIsCompleted = false; 
    for (int i = 0; i < examinationSteps.Count; i++) {
      step = examinationSteps[i];
      // The difficulty index is reset here and chosen again by LoadProgress, which always runs
      // after this in StartExamination.
      step.currentDifficultyIndex = 0;
      if (step.type == ExaminationStepType.GameplayInteraction) {
        for (int j = 0; j < step.difficultyLevels.Count; j++) {
          difficultyLevel = step.difficultyLevels[j];
          for (int k = 0; k < difficultyLevel.words.Count; k++) {
            wordInfo = difficultyLevel.words[k];
            // The list is rebuilt from scratch on each call, so calling this again doesn't append
            // duplicates.
            wordInfo.targetWordToyNrs = new List<ToyLetter>();

            List<ToyLetter> containerForCurrentWord = new List<ToyLetter>();
            string wordAsString = wordInfo.targetWord;
            wordInfo.indexesA = wordAsString.AllIndexesOf("a");
            wordInfo.indexesE = wordAsString.AllIndexesOf("e");
            wordInfo.indexesI = wordAsString.AllIndexesOf("i");
            wordInfo.indexesO = wordAsString.AllIndexesOf("o");
            wordInfo.indexesU = wordAsString.AllIndexesOf("u");

            for (int m = 0; m < wordAsString.Length; m++) {
              containerForCurrentWord.Add(ToyLetter.None);
            }

            if (wordInfo.indexesA != null && wordInfo.indexesA.Count > 0) {
              for (int m = 0; m < wordInfo.indexesA.Count; m++) {
                containerForCurrentWord[wordInfo.indexesA[m]] = ToyLetter.A;
              }
            }
            if (wordInfo.indexesE != null && wordInfo.indexesE.Count > 0) {
              for (int m = 0; m < wordInfo.indexesE.Count; m++) {
                containerForCurrentWord[wordInfo.indexesE[m]] = ToyLetter.E;
              }
            }
            if (wordInfo.indexesI != null && wordInfo.indexesI.Count > 0) {
              for (int m = 0; m < wordInfo.indexesI.Count; m++) {
                containerForCurrentWord[wordInfo.indexesI[m]] = ToyLetter.I;
              }
            }
            if (wordInfo.indexesO != null && wordInfo.indexesO.Count > 0) {
              for (int m = 0; m < wordInfo.indexesO.Count; m++) {
                containerForCurrentWord[wordInfo.indexesO[m]] = ToyLetter.O;
              }
            }
            if (wordInfo.indexesU != null && wordInfo.indexesU.Count > 0) {
              for (int m = 0; m < wordInfo.indexesU.Count; m++) {
                containerForCurrentWord[wordInfo.indexesU[m]] = ToyLetter.U;
              }
            }
            // Walking the buffer by position restores word order. For "tooth" the buffer is [None,
            // O, O, None, None] and the result is [O, O].
            for (int m = 0; m < wordAsString.Length; m++) {
              if (containerForCurrentWord[m] != ToyLetter.None) {
                wordInfo.targetWordToyNrs.Add(containerForCurrentWord[m]);
              }
            }
          }
        }
      }

    }
  }
  
  [HideInInspector]
  public Camera mainCam;
  public Camera camAEAnims;
  public AfterEffectAnimation patientAEAnim;
  [HideInInspector]
  public float origCamSize = 1f;
  
  /// <summary>
  /// Pops a single character up by 2.5 units and bounces it back to rest over 0.7 s. The tween name
  /// lets iTween address this animation on this object.
  /// </summary>
  void BounceVowel(int index) {
    affectedChar = index;
    
    UpdateGlyphOffset(2.5f);
    iTween.ValueTo(this.gameObject, iTween.Hash("name", "bounceVowelTween", "from", 2.5f, "to", 0f, "time", 0.7f, "onupdate", "UpdateGlyphOffset", "easetype", iTween.EaseType.easeOutBounce));
  }
  
  protected int affectedChar = -1;
  
  /// <summary>
  /// TextMesh Pro lays out each visible character as a quad of 4 vertices, so character n owns
  /// vertices 4n to 4n+3. ForceMeshUpdate rebuilds the mesh from scratch, so each call applies an
  /// absolute offset rather than adding to the last one. The index only lines up with the string
  /// when the text holds no markup, which is how SetLabelText calls BounceVowel.
  /// </summary>
  void UpdateGlyphOffset(float value) {
    if (affectedChar != -1) {
      word.ForceMeshUpdate();
      Vector3[] vertices = word.mesh.vertices;
      vertices[affectedChar * 4] += value * Vector3.up;
      vertices[affectedChar * 4 + 1] += value * Vector3.up;
      vertices[affectedChar * 4 + 2] += value * Vector3.up;
      vertices[affectedChar * 4 + 3] += value * Vector3.up;
      word.mesh.vertices = vertices;
    }
  }
  
  /// <summary>
  /// Returns the word with the vowels still to be placed blanked out. The blanks start at
  /// subStepIndex, so vowels already placed stay visible. Tongue play and calls without a sub-step
  /// always start at 0.
  /// </summary>
  public string AddBlanks(string targetWord, List<ToyLetter> toyLetters, bool replaceWithBlanks, int subStepIndex = -1) {
    string str = targetWord;
    int startIndex = 0;
    // Only non-tongue play with a sub-step skips the vowels already placed.
    if (patientType != PatientType.TongueBoy && subStepIndex != -1) {
      startIndex = subStepIndex;
    }
    int len = toyLetters.Count;
    if (startIndex < len) {
      for (int i = startIndex; i < len; i++) {
        string vowelToCheck = toyLetters[i].ToString().ToLower();
        if (str.IndexOf(vowelToCheck) != -1) {
          if (replaceWithBlanks) {
            if (patientType == PatientType.TongueBoy || subStepIndex == -1) {
              // This replaces every occurrence of the vowel, so "tooth" blanks both o's at once.
              str = str.Replace(vowelToCheck[0], GetUnderscoreFor(vowelToCheck[0]));
            } else {
              str = BlankVowelInWordWithAdjustedOffset(str, vowelToCheck);
            }
          } else {
            // The tag color's last byte is alpha 00, which keeps the vowel in the text layout but
            // draws it transparent.
            str = str.Replace(vowelToCheck, "<color=#00ff0000>" + vowelToCheck + "</color>");
          }
        }
      }
    }
    return str;
  }

  /// <summary>
  /// Blanks only the occurrences of a vowel that haven't been placed yet. The scan starts at the
  /// index of the next unplaced occurrence, taken from the per-vowel used counter. Example: "tooth"
  /// with oToyUsedCount 1 starts at index 2 and leaves index 1 showing. The counter must stay below
  /// the number of occurrences, or the index lookup runs past the list.
  /// </summary>
  string BlankVowelInWordWithAdjustedOffset(string blankedTargetWord, string vowel) {
    string str = blankedTargetWord;
    MainWordInfo wordInfo = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex];
    int firstOccurenceOfAdjustedVowel = 0;
    int firstOccurenceOfChar = 0;
    switch (vowel) {
    case "a":
      firstOccurenceOfAdjustedVowel = wordInfo.indexesA[wordInfo.aToyUsedCount];
      break;
     case "e":
      firstOccurenceOfAdjustedVowel = wordInfo.indexesE[wordInfo.eToyUsedCount];
      break;
    case "i":
      firstOccurenceOfAdjustedVowel = wordInfo.indexesI[wordInfo.iToyUsedCount];
      break;
    case "o":
      firstOccurenceOfAdjustedVowel = wordInfo.indexesO[wordInfo.oToyUsedCount];
      break;
    case "u":
      firstOccurenceOfAdjustedVowel = wordInfo.indexesU[wordInfo.uToyUsedCount];
      break;
    }
    for (int i = firstOccurenceOfAdjustedVowel; i < blankedTargetWord.Length; i++) {
      if (blankedTargetWord[i] == vowel[0]) {
        str = str.ReplaceAt(i, GetUnderscoreFor(vowel[0]));
      }
    }
    return str;
  }

  /// <summary>
  /// Each vowel has its own blank character, which the word's font is expected to draw as a blank
  /// slot. None of these characters may occur in a target word, or it would be shown as a blank.
  /// </summary>
  char GetUnderscoreFor(char vowel) {
    switch (vowel) {
      case 'a':
        return '_';
      case 'e':
        return '{';
      case 'i':
        return '|';
      case 'o':
        return '}';
      case 'u':
      default:
        return '~';
    }
  }
  
  void Awake() {
    mainCam = Camera.main;
    origCamSize = mainCam.orthographicSize;
    
    wordWithBlanks.gameObject.SetActive(false);
  }

  /// <summary>
  /// Mirrors the subscriptions made in Start, so a destroyed controller is no longer called by
  /// EasyTouch.
  /// </summary>
  void OnDestroy() {
    EasyTouch.On_TouchStart -= On_TouchStart;
    EasyTouch.On_TouchUp -= On_TouchEnd;
  }

  bool alreadyUsedThisTouch = false;
  /// <summary>
  /// The first touch on the scene after the word is done starts the interaction and spawns sparkles
  /// once. Touches after that resume a paused action, but only if it was paused and the instrument
  /// can't be dragged at its target.
  /// </summary>
  void On_TouchStart(Gesture gesture) {
    if (ControllerUI.instance && ControllerUI.instance.isInModeSelection) {
      return;
    }

    if (DoctorGameEngine.instance.isCursorOverOverlayUI()) return;
    
    
    alreadyUsedThisTouch = false;
    
    
    // Only gameplay steps with standard instrument handling react to touches.
    if (currentExaminationStep == null || currentExaminationStep != null && currentExaminationStep.type != ExaminationStepType.GameplayInteraction) {
      return;
    }
    
    if (currentInstrument == null || currentInstrument != null && !currentInstrument.useStandardInstrumentInteractionSupport) {
      return;
    }
    
    if (currentExaminationStep != null && currentExaminationStep.type == ExaminationStepType.GameplayInteraction) {
      if (!currentExaminationStep.completedWord) {
        return;
      }
      
      Vector3 theInstrumentPosition;
      GameObject togglableParticles = null;
      if (gesture.pickedObject != null) {
      } else {
        if (currentInstrument != null) {
          theInstrumentPosition = currentInstrument.transform.position;
          if (currentInstrument.spriteRenderers != null && currentInstrument.spriteRenderers.Length > 0) {
            theInstrumentPosition = currentInstrument.spriteRenderers[0].transform.position;
          }
          if (!currentInstrument.alreadySpawnedInteractionParticles) {
            togglableParticles = Instantiate(DoctorGameEngine.instance.selfDestructSparkles, theInstrumentPosition, Quaternion.identity);
            currentInstrument.alreadySpawnedInteractionParticles = true;
          }
          
          Debug.Log("currentInstrument.alreadyStoppedDraggingOnTargetInReached:" + currentInstrument.alreadyStoppedDraggingOnTargetInReached + ",currentExaminationStep.userHasStartedInteractionThisStep:" + currentExaminationStep.userHasStartedInteractionThisStep+ ",allowContinuingAnimExecution:" + allowContinuingAnimExecution + ",currentToolAnimStepIndex:" + currentToolAnimStepIndex);
          if (!currentInstrument.alreadyStoppedDraggingOnTargetInReached && !currentInstrument.hasReachedInPosition && !currentExaminationStep.userHasStartedInteractionThisStep) {
            currentExaminationStep.userHasStartedInteractionThisStep = true;
            alreadyUsedThisTouch = true;
            if (currentInstrument.hasReachedInPosition) {
              allowStoppingAnimExecution = true;
              StopCurrentWaitingAction();
            }
          } else {
            alreadyUsedThisTouch = false;
            if (currentInstrument.alreadyStoppedDraggingOnTargetInReached || currentInstrument.hasReachedInPosition) {
              if (currentExaminationStep.completedWord && allowContinuingAnimExecution && playbackStopped && !currentInstrument.canBeDraggedWhenTargeReached) {
                allowContinuingAnimExecution = true;
                ContinueWaitingAction();
              }
            }
          }
          
          if (currentInstrument.hasReachedInPosition) {
            currentExaminationStep.userHasStartedInteractionThisStep = true;
          }
        }
      }

      if (togglableParticles != null) {
        togglableParticles.transform.parent = currentInstrument.transform;
      }
    }
  }
  
  /// <summary>
  /// On release, a paused action resumes unless this touch just started the interaction, or the
  /// user dragged the instrument from the tray or during this touch. Releases over UI or on an
  /// instrument are ignored.
  /// </summary>
  void On_TouchEnd(Gesture gesture) {
    if (ControllerUI.instance && ControllerUI.instance.isInModeSelection) {
      return;
    }
    
    if (DoctorGameEngine.instance.isCursorOverOverlayUI() || (gesture != null && gesture.pickedObject != null && NGUITools.FindInParents<DoctorInstrument>(gesture.pickedObject.transform) != null)) return;
    

    
    if (currentExaminationStep == null || currentExaminationStep != null && currentExaminationStep.type != ExaminationStepType.GameplayInteraction) {
      return;
    }

    if (currentInstrument == null || currentInstrument != null && !currentInstrument.useStandardInstrumentInteractionSupport) {
      return;
    }
    
    if (gesture.pickedObject != null && gesture.pickedObject.GetComponent<DoctorInstrument>() != null) {
    } else {
      if (currentInstrument != null) {
        if (currentInstrument.alreadyStoppedDraggingOnTargetInReached || currentInstrument.hasReachedInPosition || currentExaminationStep.userHasStartedInteractionThisStep) {
          if (currentExaminationStep.completedWord && !alreadyUsedThisTouch) {
            if (!currentInstrument.alreadyStoppedDraggingOnTargetInReached || !currentInstrument.hasReachedInPosition) {
              if (!userStartedDraggingInstrumentFromTray) {
                if (allowContinuingAnimExecution && currentToolAnimStepIndex == 0) {
                  ContinueWaitingAction();
                } else {
                  if (!currentInstrument.draggedInstrumentThisTouch) {
                    ContinueWaitingAction();
                  }
                }
              }
            }
          }
        }
      }
    }
  }
  
  void Start() {
    base.useGUILayout = false;
    
    Handheld.StopActivityIndicator();

    if (FingerModeButtonsController.instance) FingerModeButtonsController.instance.Hide();

    // Tongue play doesn't use these touch handlers for the instrument.
    if (patientType != PatientType.TongueBoy) {
      EasyTouch.On_TouchStart += On_TouchStart;
      EasyTouch.On_TouchUp += On_TouchEnd;
    }
    
    if (patientType == PatientType.Normal) {
      xRayVision.SetActive(false);
    }
    
    if (patientAEAnim) {
      patientAEAnim.gameObject.SetActive(false);
      patient.gameObject.SetActive(false);
    }
    
    if (useTrayScale) {
      tray.gameObject.transform.localScale = trayScale;
    }
    
    OnModeSelected();
  }

  /// <summary>
  /// Forces the current step to end: stops the animation, cancels all timers and coroutines, then
  /// advances.
  /// </summary>
  public void CompleteCurrentStep() {
    if (currentAfterEffectAnimation == null) {
      currentAfterEffectAnimation = patientAEAnim;
    }
    
    if (currentAfterEffectAnimation) {
      currentAfterEffectAnimation.Stop();
    }
    
    CancelInvoke();
    StopAllCoroutines();
    
    SetNextExaminationStep();
  }

  public void OnAEAnimationCompleted() {
    SetNextExaminationStep();
  }

  public void OnAEAnimationEnterFrame(CEvent eventItem) {
    int frame = (int)eventItem.data;
    
    if (patientType == PatientType.TongueBoy && GameSettings.examinationIndex == 5) {
      if (magazineBackPages) {
        magazineBackPages.transform.localPosition = 
          new Vector3(
              magazineBackPages.transform.localPosition.x,
              -874.73f,
              magazineBackPages.transform.localPosition.z);
      }
    }

    // Fires once at the early frame. The listener is removed first, so later frames of the same
    // animation don't advance again.
    if (currentExaminationStep != null && currentExaminationStep.startNextStepXFramesEarlier != 0 && frame == currentExaminationStep.endFrame - currentExaminationStep.startNextStepXFramesEarlier) {
      currentAfterEffectAnimation.removeEventListener("enter_frame", new DataEventHandlerFunction(OnAEAnimationEnterFrame));
      SetNextExaminationStep();
    }
  }



  void SetLabelText(string targetText) {
    Debug.Log("SetLabelText():targetText:" + targetText);
    word.text = wordWithBlanks.text = targetText;
    if (patientType != PatientType.TongueBoy) {
      // The last remaining vowel bounces, drawing attention to the newest letter shown. Blank
      // characters are not vowels, so they never bounce.
      int lastIndexOfVowelInText = targetText.LastIndexOfAny(new char[]{'a', 'e', 'i', 'o', 'u'});
      if (lastIndexOfVowelInText >= 0) {
        BounceVowel(lastIndexOfVowelInText);
      }
    }
    
    // In tongue play the first label set is skipped for VO. This keeps the empty or initial label
    // at StartExamination silent.
    if (patientType == PatientType.TongueBoy) {
      if (targetText != string.Empty) {
        if (!isFirstTimeSettingLabelForTongueBoy) {
          ExaminationVOController.instance.PlayVO(targetText);
        }
        isFirstTimeSettingLabelForTongueBoy = false;
        
        if (currentExaminationStep != null && currentExaminationStep.type == ExaminationStepType.GameplayInteraction) {
          string targetWord = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWord;
          Debug.Log("targetWord:" + targetWord);
          // When the full word is shown, tongue play considers the step solved and starts
          // UseTongue. UseTongue advances the step after 1 s.
          if (targetText == targetWord) {
            waitingForInput = false;
            toyAlreadyUsedThisStep = true;
            StartCoroutine(UseTongue());
          }
        }
      }
    }
  }
  
  public void StartExamination() {
    if (ControllerUI.instance != null) {
      ControllerUI.instance.OnSwitchedToIngame();
    }
    
    int gameplayStepIndex = -1;
    // Numbers gameplay steps only. Other steps inherit the count of the last gameplay step before
    // them. Example: Zoom, Game, AE, Game gives -1, 0, 0, 1.
    for (int i = 0; i < examinationSteps.Count; i++) {
      if (examinationSteps[i].type == ExaminationStepType.GameplayInteraction) {
        gameplayStepIndex++;
      }
      examinationSteps[i].gameplayStepIndex = gameplayStepIndex;
    }
    
    if (InstrumentsContainerGO != null) {
      InstrumentsContainerGO.transform.parent = tray.transform;
    }

    if (ControllerUI.instance) ControllerUI.instance.SetOpenModeMenuButtonEnabled(true);
    waitingForUserInputRightNow = false;
    
    if (patientType == PatientType.TongueBoy) {
      for (int i = 0; i < AEOverrideInRenderers.Count; i++) {
        AEOverrideInRenderers[i].sprite = ExaminationVOController.instance.examinations[GameSettings.examinationIndex].AEOverrideSprites[i];
      }
    }
    
    SetLabelText(string.Empty);
    if (patientType == PatientType.TongueBoy) {
      ExaminationVOController.instance.Init();
    }

    // Vowel lists must exist before LoadProgress and before the first step reads them.
    PopulateNeededToyLetterList();
    tray.DisableAllInstruments();

    LoadProgress();

    if (patientType == PatientType.Normal) {
      xrayPanelCenter.color = new Color(255f, 255f, 255f, xrayPanelCenterAlpha);
    }

    if (xrayPanel && xrayPanel.activeInHierarchy) {
      xrayPanel.transform.localScale = new Vector3(xrayPanelScale, xrayPanelScale, 1f);
    }
    
    waitingForInput = false;
    
    if (camZoomedOutPos != Vector2.zero) {
      mainCam.gameObject.transform.localPosition = new Vector3(camZoomedOutPos.x, camZoomedOutPos.y, mainCam.gameObject.transform.localPosition.z);
      background.transform.localPosition = new Vector3(camZoomedOutPos.x, -camZoomedOutPos.y, 0f);
    }
    
    toyAlreadyUsedThisStep = false;
    
    if (patientType == PatientType.Normal) {
      xRayVision.SetActive(false);
    }
    
    Debug.Log("StartExamination()");
    currentExaminationStepIndex = 0;
    StartCoroutine("ExecuteExaminationStep");
  }
  
  /// <summary>
  /// Restores per-word play counts and picks each gameplay step's difficulty. A level counts as
  /// completed when every word in it has been played at least once. A completed level moves the
  /// step to the next level. When the last level is completed, a random level is picked instead.
  /// Example with three levels, where levels 0 and 1 are completed and level 2 is not: the index
  /// ends at 2. Levels are checked in order, so the highest completed level decides.
  /// </summary>
  void LoadProgress() {
    Debug.Log("************************************************************************");
    Debug.Log("LoadProgress()");

    ExaminationStep step = null;
    DifficultyLevel difficultyLevel = null;
    MainWordInfo wordInfo = null;
    bool difficultyLevelIsCompleted = false;
    string targetPlayerPrefsKeyName = string.Empty;

    for (int i = 0; i < examinationSteps.Count; i++) {
      step = examinationSteps[i];
      step.currentDifficultyIndex = 0;
      if (step.type == ExaminationStepType.GameplayInteraction) {
        for (int j = 0; j < step.difficultyLevels.Count; j++) {
          difficultyLevelIsCompleted = true;
          difficultyLevel = step.difficultyLevels[j];
          Debug.Log("loading: playcounts for difficulty: " + j);
          for (int k = 0; k < difficultyLevel.words.Count; k++) {
            wordInfo = difficultyLevel.words[k];

            // The key is built from displayName, step index and word. It must match SaveProgress
            // and wordHasAlreadyBeenPlayed exactly, or counts stop being found. Renaming a step's
            // displayName or reordering steps orphans the saved counts.
            targetPlayerPrefsKeyName = "examination_" + displayName + "_stepIndex_" + i + "_word_" + wordInfo.targetWord + "_playCount";
            if (PlayerPrefs.HasKey(targetPlayerPrefsKeyName)) {
              wordInfo.playCount = PlayerPrefs.GetInt(targetPlayerPrefsKeyName);
            }
            Debug.Log("loaded:" + targetPlayerPrefsKeyName + ":" + PlayerPrefs.GetInt(targetPlayerPrefsKeyName));
            // A word with no saved count keeps its inspector playCount. It only blocks completion
            // if that value is below 1.
            if (wordInfo.playCount < 1) {
              difficultyLevelIsCompleted = false;
            }
          }
          difficultyLevel.completed = difficultyLevelIsCompleted;
          
          if (difficultyLevel.completed) {
            if (j + 1 <= step.difficultyLevels.Count - 1) {
              Debug.Log("load: not all difficulty levels completed for step, picking difficulty index:" + j);
              step.currentDifficultyIndex = j + 1;
            } else {
              step.currentDifficultyIndex = UnityEngine.Random.Range(0, step.difficultyLevels.Count);
              Debug.Log("load: all difficulty levels completed for step, picking difficulty randomly:" + step.currentDifficultyIndex);
            }
          }
        }
      }
    }
  }

  // saves the play count of the word played in the current step
  void SaveProgress() {
    Debug.Log("************************************************************************");
    Debug.Log("SaveProgress()");
    if (currentExaminationStep != null) {
      int existingPlayCount = 0;
      string playedWord = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWord;
      string targetPlayerPrefsKeyName = "examination_" + displayName + "_stepIndex_" + currentExaminationStepIndex + "_word_" + playedWord + "_playCount";
      // An empty or null word is never counted. The key built above is not used in that case.
      if (playedWord != null && playedWord != string.Empty) {
        if (PlayerPrefs.HasKey(targetPlayerPrefsKeyName)) {
          existingPlayCount = PlayerPrefs.GetInt(targetPlayerPrefsKeyName);
        }
        existingPlayCount++;
        PlayerPrefs.SetInt(targetPlayerPrefsKeyName, existingPlayCount);
        Debug.Log("saving progress:" + targetPlayerPrefsKeyName + ":" + existingPlayCount);
        PlayerPrefs.Save();
      }
    }
  }

  // STEP NAVIGATION

  public void SetNextExaminationStep() {
    Debug.Log("SetNextExaminationStep()");
    if (currentInstrument) {
      // The flag is cleared for the previous instrument once the index moves on. This lets an
      // instrument that appears in a later step advance again.
      if (!currentInstrument.alreadyTriggeredNextStepAfterDoneWithThis) {
        currentInstrument.alreadyTriggeredNextStepAfterDoneWithThis = true;
      } else {
        return;
      }
    }
    
    DoctorAudioManager.instance.sourceSFXLooped.volume = 1f;
    DoctorAudioManager.instance.source.volume = 1f;
    
    // The used-letter record starts empty for every step, so a vowel reused in the next word is
    // not treated as a repeat.
    usedLetters = new List<int>();
    
    if (AudioLib.instance != null && currentExaminationStep != null) {
      AudioLib.instance.PlayAssistantVO(currentExaminationStep.assistantVOListOnStepEndLoc);
    }
    
    if (currentExaminationStep != null && currentExaminationStep.destroyAEAnimAtEndOfStep) {
      DestroyAEAnim();
    }

    // Mistakes are counted per step, so hint thresholds start over for each word.
    nbMistakes = 0;
    
    vowelsTray.ShowNoLetters();
    
    allowStoppingAnimExecution = false;
    allowContinuingAnimExecution = false;
    
    StopCoroutine(SetNextStepInternalCoroutine());
    StartCoroutine(SetNextStepInternalCoroutine());
  }
  
  /// <summary>
  /// Runs the end of step in this order: completion effect, save, optional praise, instrument back
  /// to tray, tray and word out, then index advance. The index is raised only after the tray and
  /// word have moved out, so the step properties used before that still point at the finished step.
  /// </summary>
  IEnumerator SetNextStepInternalCoroutine() {
    
    if (currentExaminationStep != null) {
      if (currentExaminationStep.type == ExaminationStepType.GameplayInteraction) {
        if (currentInstrument != null) {
          instance.OnInstrumentActionComplete(currentInstrument.transform.position);
        } else {
          instance.OnInstrumentActionComplete(Camera.main.transform.position);
        }
        
        SaveProgress();
        
        // Praise is limited to steps at least two before the last. Example: with 10 steps this is
        // index 7 or lower. Each eligible step has a 1 in 4 chance, and it plays at most once per
        // examination.
        if (currentExaminationStepIndex <= examinationSteps.Count - 3 && !alreadyTriggeredCongratsOnCorrectAnswerVO) {
          int randomNum = Random.Range(0, 4);
          if (randomNum == 1) {
            AudioLib.instance.PlayVOGoodJobDoc();
            alreadyTriggeredCongratsOnCorrectAnswerVO = true;
          }
        }

        if (currentInstrument && currentExaminationStep.moveInstrumentBackOnTrayAtStepEnd && currentExaminationStep.type == ExaminationStepType.GameplayInteraction) {
          currentExaminationStep.instrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(currentToolOnTrayPos, 0.9f, 0f, iTween.EaseType.easeOutExpo);
          currentExaminationStep.instrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(currentToolOnTrayZRotation, 0.7f, 0f, iTween.EaseType.easeOutExpo);
          // The short wait lets the return tween start before the instrument drops to the tray's
          // sorting layer. Otherwise it would be drawn behind the patient while still over them.
          yield return new WaitForSeconds(0.1f);
          currentExaminationStep.instrument.SwitchToTrayLayer();

          if (currentExaminationStep.displayName == "forcepsTrombone" && tromBONE_Slide_CRACKED != null) {
            Component[] crackedBoneRenderers = tromBONE_Slide_CRACKED.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer rend in crackedBoneRenderers) {
              rend.sortingLayerName = "DoctorTray";
            }
          }
          yield return new WaitForSeconds(1f);
          if (currentInstrument && currentInstrument.ScaleSmallIfNeeded(true)) {
            yield return new WaitForSeconds(0.6f);
          }
          // Reparenting to the tray happens after the move-back waits, so the tray's own slide-out
          // carries the instrument with it.
          currentExaminationStep.instrument.gameObject.transform.parent = tray.transform;
        }
        
        MoveTrayOut(0.9f);
        tray.SwitchToTrayLayer();
        allowStoppingAnimExecution = false;
        allowContinuingAnimExecution = false;
        StartCoroutine(MoveOutWord());
        yield return new WaitForSeconds(1f);
        
        if (currentInstrument && currentExaminationStep.clearInstrumentOnStepEnd) {
          currentInstrument.Clear();
        }
      } else {
        yield return null;
      }
    } else {
      yield return null;
    }
    
    // From here on, currentExaminationStep and currentInstrument refer to the new step.
    currentExaminationStepIndex++;

    // Clears the reach flags and the advance guard of the instrument just used. It can then be
    // reused if a later step calls for it.
    if (previousInstrument) {
      previousInstrument.hasReachedInPosition = false;
      previousInstrument.alreadyStoppedDraggingOnTargetInReached = false;
      previousInstrument.alreadyTriggeredNextStepAfterDoneWithThis = false;
    }
    if (currentExaminationStep != null && currentExaminationStep.type == ExaminationStepType.GameplayInteraction && currentInstrument) {
      currentInstrument.hasReachedInPosition = false;
      currentInstrument.alreadyStoppedDraggingOnTargetInReached = false; 
    }
    
    
    Debug.Log("SetNextExaminationStep(),new currentExaminationStepIndex:" + currentExaminationStepIndex);
    if (currentExaminationStepIndex < examinationSteps.Count) {
      StartCoroutine("ExecuteExaminationStep");
    } else {
      if (ControllerUI.instance != null) {
        ControllerUI.instance.OnSwitchToTitlescreen();
      }
      PlayerPrefs.SetInt("patient_"+GameSettings.patientIndex+"_lastPlayedIndex", GameSettings.examinationIndex);
      // Leaving for the waiting room waits at least 2 s, or until the extro VO timed in
      // ExecuteExaminationStep has finished if that is later.
      StartCoroutine(SwitchToWaitingRoomAfterDelay(Mathf.Max(2f, timeAtWhichExtroVOIsCompleted - Time.time)));
    }
  }
  
  /// <summary>
  /// Stops camera tweens and all running work in this controller before leaving, so no step logic
  /// runs during the scene change. The coroutine is started by name so that StopCoroutine with the
  /// same name can cancel it.
  /// </summary>
  public void TriggerSwitchToWaitingRoom() {
    GameSettings.targetSceneName = "waitingRoom";
    if (camAEAnims) {
      iTween.Stop(camAEAnims.gameObject);
    }
    iTween.Stop(mainCam.gameObject);
    StopAllCoroutines();
    CancelInvoke();
    StopCoroutine("SwitchToWaitingRoomAfterDelay");
    StartCoroutine("SwitchToWaitingRoomAfterDelay", 0.1f);
  }

  /// <summary>
  /// Advances both the global and the per-patient examination counters before the scene loads. Only
  /// patients 0 to 2 have a per-patient counter. The 2.2 s wait covers the 2 s curtain scroll so
  /// the load happens behind the curtain.
  /// </summary>
  IEnumerator SwitchToWaitingRoomAfterDelay(float delay) {
    yield return new WaitForSeconds(delay);

    GameSettings.examinationIndex++;
    
    if (ControllerUI.instance != null) {
      ControllerUI.instance.OnSwitchToTitlescreen();
    }
    
    switch (GameSettings.patientIndex) {
      case 0:
        GameSettings.examinationIndexPatient0++;
        break;
      case 1:
        GameSettings.examinationIndexPatient1++;
        break;
      case 2:
        GameSettings.examinationIndexPatient2++;
        break;
    }
    
    if (CurtainController.instance != null) {
      CurtainController.instance.ScrollCurtainIn(2f);
      yield return new WaitForSeconds(2.2f);  
    }

    GameSettings.targetSceneName = "waitingRoom";
    Application.LoadLevel("waitingRoom");    
  }

  // STEP EXECUTION

  // toggles objects relevant for the step on/off
  public void ToggleGameObjectsForExaminationStep() {
    for (int i = 0; i < currentExaminationStep.gameObjectsToEnable.Count; i++) {
      if (currentExaminationStep.gameObjectsToEnable[i] != null) {
        currentExaminationStep.gameObjectsToEnable[i].SetActive(true);
      }
    }

    if (displayName == "xrayBoyHeadWorm") {
      spriteMask.updateSprites(wormMaskedBGLayer.gameObject.transform);
    }

    for (int i = 0; i < currentExaminationStep.gameObjectsToDisable.Count; i++) {
      if (currentExaminationStep.gameObjectsToDisable[i] != null) {
        currentExaminationStep.gameObjectsToDisable[i].SetActive(false);
      }
    }

    for (int i = 0; i < currentExaminationStep.aeGameObjectsToDisable.Count; i++) {
      if (currentExaminationStep.aeGameObjectsToDisable[i] != string.Empty) {
        GameObject findResult = GameObject.Find(currentExaminationStep.aeGameObjectsToDisable[i]);
        if (findResult) {
          findResult.SetActive(false);
        }
      }
    }
  }

  /// <summary>
  /// True once the step index has moved past the step this action started in. Action coroutines
  /// check it between waits so that they stop changing the scene after the step has been ended from
  /// elsewhere.
  /// </summary>
  bool CancelledCurrentAction() {
    return currentExaminationStepIndex > examinationStepIndexWhenStartingAction;
  }
  
  // executes the action for that step
  public IEnumerator FillPinch() {
    Debug.Log("FillPinch(),currentToolAnimStepIndex:" + currentToolAnimStepIndex);
    wordWithBlanks.text = string.Empty;
    patient.eyesTarget = currentInstrument.transform;
    patient.eyeBallHeight = 0.26f;
    patient.eyesTargetOffset = new Vector3(-0.52f, -2.5f, 0f);
    
    Tweezer tweezer = (Tweezer)currentInstrument;
    
    if (currentToolAnimStepIndex == 0) {
      if (!currentInstrument.hasReachedInPosition) {
        
        if (!CancelledCurrentAction()) yield return new WaitForSeconds(0.3f);
        if (!CancelledCurrentAction()) {
          currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(tweezerTarget, 2.5f, 0f, iTween.EaseType.easeOutExpo);
          currentInstrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(50f, 2.5f, 0f, iTween.EaseType.easeOutExpo);
          worm.GetComponent<Wobbly>().Wobble(false, true, true);
          yield return new WaitForSeconds(0.4f);
          currentInstrument.SwitchToPatientLayer();
          yield return new WaitForSeconds(0.6f);
          currentInstrument.hasReachedInPosition = true;
          if (currentToolAnimStepIndex == 0) {
            currentToolAnimStepIndex++;
          }
        }
      }

      if (currentExaminationStep.userHasStartedInteractionThisStep)
      {
        allowStoppingAnimExecution = true;
        StopCurrentWaitingAction();
        allowStoppingAnimExecution = false;
        allowContinuingAnimExecution = true;
      }
    }
    
    if (currentToolAnimStepIndex == 1 || (!currentExaminationStep.userHasStartedInteractionThisStep)) {
      allowStoppingAnimExecution = false;
      if (!CancelledCurrentAction()) {
        tweezer.AttachWorm();
        AudioLib.instance.PlayPatientVO(currentExaminationStep.patientVOListOnInstrumentUse);
        worm.GetComponent<FaceControl>().SetFace(FaceControl.Face.Sad);
        AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, sndStretch);
        currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(tweezerTargetHalfOut, 1f, 0f, iTween.EaseType.easeOutQuad);
        worm.GetOrAddComponent<ScaleTweenable>().TweenXScale(1.6f, 1f, 0f, iTween.EaseType.easeOutQuad);
      }
      yield return new WaitForSeconds(1.2f);
      
      if (currentExaminationStep.userHasStartedInteractionThisStep)
      {
        allowStoppingAnimExecution = true;
        StopCurrentWaitingAction();
        allowStoppingAnimExecution = false;
        allowContinuingAnimExecution = true;
      }
    }
    if (currentToolAnimStepIndex == 2 || (!currentExaminationStep.userHasStartedInteractionThisStep)) {
      if (!CancelledCurrentAction()) {
        currentInstrument.SetDraggingSupportEnabled(false);
        allowStoppingAnimExecution = false;
        allowContinuingAnimExecution = false;
        AudioLib.instance.StopLoopingSFX();
        AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, sndStretchPop);
        worm.transform.parent = currentInstrument.transform;
        tweezer.wormBottom.transform.parent = worm.transform;
        instance.OnInstrumentActionComplete(currentInstrument.transform.position);
        wormHeadPivot.GetOrAddComponent<ScaleTweenable>().TweenYScale(0.625f, 0.4f, 0f, iTween.EaseType.easeOutElastic);
        currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(tweezerTargetOut, 0.35f, 0f, iTween.EaseType.linear);
      }
      allowStoppingAnimExecution = false;
      allowContinuingAnimExecution = false;
      yield return new WaitForSeconds(1f);
      worm.transform.parent = null;
      // The worm is carried off by the tweezer, so the step end must not tween the instrument back
      // to the tray.
      currentExaminationStep.moveInstrumentBackOnTrayAtStepEnd = false;
      if (!CancelledCurrentAction()) {
        SetNextExaminationStep();
      } else {
        yield return null;
      }
    }
  }
  
  public void MoveTrayOut(float time) {
    tray.InstaCloseVowelsTray();
    AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, AudioLib.instance.sfxTraySlideIn);
    tray.GetOrAddComponent<PositionTweenable>().TweenXPosition(trayTargetOut, time, 0f, iTween.EaseType.linear);
    if (patientType == PatientType.TongueBoy) {
      vowelsTray.GetOrAddComponent<PositionTweenable>().TweenXPosition(trayTargetOut, time, 0f, iTween.EaseType.linear);
    }
  }

  /// <summary>
  /// Punch plays, then the step waits again for either "p_nch" letter: the i rod (3) runs FillPinch
  /// and the u rod (5) runs FillPunch again.
  /// </summary>
  public IEnumerator FillPunch() {
    wordWithBlanks.text = string.Empty;
    SetLabelText("punch");
    AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, sndPunch);
    iTween.PunchPosition(touchSkull.gameObject, iTween.Hash("x", 0.25f, "time", 0.5f));
    
    yield return new WaitForSeconds(0.5f);
    
    AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, sndWrongAnswer);
    List<WaitingAction> waitingActions = new List<WaitingAction>();
    waitingActions.Add(new WaitingAction(3, this.FillPinch, FillPinch(), "FillPinch"));
    waitingActions.Add(new WaitingAction(5, this.FillPunch, FillPunch(), "FillPunch"));
    StartCoroutine(WaitFor(waitingActions, "p_nch", InstrumentType.Tweezer));
  }

  /// <summary>
  /// Wrench action. It moves in unless already in place, spins the wrench and hose handles, then
  /// either cuts the grass or runs the water sequence before stopping the spin. The step ends only
  /// if it hasn't been cancelled meanwhile.
  /// </summary>
  public IEnumerator SpinWrench() {
    wordWithBlanks.text = string.Empty;
    Wrench wrench = (Wrench)currentInstrument;
    wrench.targetIn = wrenchTarget;
    patient.eyesTarget = wrench.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    
    if (!CancelledCurrentAction()) yield return new WaitForSeconds(0.3f);
    if (!currentInstrument.hasReachedInPosition) {
      if (!CancelledCurrentAction()) {
        wrench.GetOrAddComponent<PositionTweenable>().TweenXYPosition(wrenchTarget, 1.2f, 0f, iTween.EaseType.easeOutExpo);
        wrench.GetOrAddComponent<RotationTweenable>().TweenZRotation(10f, 1.2f, 0f, iTween.EaseType.easeOutExpo);
      }
    
      yield return new WaitForSeconds(0.3f);
      wrench.SwitchToPatientLayer();
      if (!CancelledCurrentAction()) {
        yield return new WaitForSeconds(1f);
        
        AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
      }
      currentInstrument.hasReachedInPosition = true;
    }
    if (!CancelledCurrentAction()) {
      allowStoppingAnimExecution = false;
      allowContinuingAnimExecution = false;
      currentInstrument.SetDraggingSupportEnabled(false);
      wrench.StartSpinning();
      hoseHandle.Rotate(true, 0.95f);
      hoseHandleDS.Rotate(true, 0.95f);
    }

    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(0.2f);
    }
    if (!CancelledCurrentAction()) {
      if (patientType == PatientType.Normal && grass.transform.parent.gameObject.active) {
        yield return StartCoroutine(grass.GetCut());
      } else {
        yield return new WaitForSeconds(2.300f);
        waterFlowSlowGO.SetActive(true);
        waterFlowFastGO.SetActive(false);
        yield return new WaitForSeconds(2.0f);
      }
      waterFlowFastGO.SetActive(false);
      wrench.StopSpinning();
      hoseHandle.Rotate(false, 0.765f);
      hoseHandleDS.Rotate(false, 0.765f);
      waterFlowSlowGO.SetActive(false);
    }
    if (!CancelledCurrentAction()) {
      SetNextExaminationStep();
    } else {
      yield return null;
    }
  }
  
  public void SetWaterflowEnabled(bool shouldBe) {
    if (waterFlowSlowGO) {
      waterFlowSlowGO.SetActive(shouldBe);
    }
    if (waterFlowFastGO) {
      waterFlowFastGO.SetActive(shouldBe);
    }
  }
  
  /// <summary>
  /// Scissors action. Phase 0 moves in. Phases 1 to 4 each cut one grass section, with section
  /// index currentToolAnimStepIndex - 1. At 4 or more the step ends. Without user interaction, up
  /// to four cuts run back to back, each 0.3 s apart.
  /// </summary>
  public IEnumerator UseScissors() {
    wordWithBlanks.text = string.Empty;
    Scissors scissors = (Scissors)currentInstrument;
    patient.eyesTarget = scissors.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    if (currentToolAnimStepIndex == 0 && !currentInstrument.hasReachedInPosition) {
      if (!CancelledCurrentAction()) yield return new WaitForSeconds(0.3f);
      if (!CancelledCurrentAction()) {
        scissors.GetOrAddComponent<PositionTweenable>().TweenXYPosition(scissorsTarget, 1.2f, 0f, iTween.EaseType.easeOutExpo);
        scissors.GetOrAddComponent<RotationTweenable>().TweenZRotation(10f, 1.2f, 0f, iTween.EaseType.easeOutExpo);
      }
      
      yield return new WaitForSeconds(0.2f);
      scissors.SwitchToPatientLayer();
      if (!CancelledCurrentAction()) {
        yield return new WaitForSeconds(1f);
      }
      currentInstrument.hasReachedInPosition = true;
      
      // The single frame yield lets the touch handler that set the flag finish before playback is
      // paused.
      if (currentExaminationStep.userHasStartedInteractionThisStep) {
        yield return null;
      
        allowStoppingAnimExecution = true;
        allowContinuingAnimExecution = true;
        StopCurrentWaitingAction();
      } else {
        currentToolAnimStepIndex = 1;
      }
    }
    
    if ((currentToolAnimStepIndex > 0 && currentToolAnimStepIndex < 5) || (!currentExaminationStep.userHasStartedInteractionThisStep)) {
      AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
      
      if (grass.transform.parent.gameObject.active) {
        allowStoppingAnimExecution = false;
        scissors.StartCutting(0.25f);
        AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
        yield return new WaitForSeconds(0.125f);
        grass.Cut(currentToolAnimStepIndex - 1);
        yield return new WaitForSeconds(0.125f);
        scissors.StopCutting();
        if (!currentExaminationStep.userHasStartedInteractionThisStep) {
          allowStoppingAnimExecution = true;
          yield return new WaitForSeconds(0.3f);
          if (!currentExaminationStep.userHasStartedInteractionThisStep) {
            currentToolAnimStepIndex += 1;
            scissors.StartCutting(0.25f);
            yield return new WaitForSeconds(0.125f);
            grass.Cut(currentToolAnimStepIndex - 1);
            yield return new WaitForSeconds(0.125f);
            scissors.StopCutting();
          }
        }
        
        if (!currentExaminationStep.userHasStartedInteractionThisStep) {
          yield return new WaitForSeconds(0.3f);
          if (!currentExaminationStep.userHasStartedInteractionThisStep) {
            currentToolAnimStepIndex += 1;
            scissors.StartCutting(0.25f);
            yield return new WaitForSeconds(0.125f);
            grass.Cut(currentToolAnimStepIndex - 1);
            yield return new WaitForSeconds(0.125f);
            scissors.StopCutting();
          }
        }
        
        if (!currentExaminationStep.userHasStartedInteractionThisStep) {
          yield return new WaitForSeconds(0.3f);
          if (!currentExaminationStep.userHasStartedInteractionThisStep) {
            currentToolAnimStepIndex += 1;
            scissors.StartCutting(0.25f);
            yield return new WaitForSeconds(0.125f);
            grass.Cut(currentToolAnimStepIndex - 1);
            yield return new WaitForSeconds(0.125f);
            scissors.StopCutting();
          }
        }

        if (currentExaminationStep.userHasStartedInteractionThisStep && currentToolAnimStepIndex < 4) {
          yield return new WaitForSeconds(0.5f);
          
          allowStoppingAnimExecution = true;
          StopCurrentWaitingAction();
          allowStoppingAnimExecution = false;
          allowContinuingAnimExecution = true;
        }
      }
      
      if (hoseBottomGO) {
        if (hoseBottomGO.transform.parent.gameObject.active) {
          hoseBottomGO.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector3(hoseBottomGO.transform.position.x, -9f, 0f), 1.2f, 0f, iTween.EaseType.easeOutExpo);
        }
        
        if (currentToolAnimStepIndex < 4) {
          if (currentExaminationStep.userHasStartedInteractionThisStep) {
            allowStoppingAnimExecution = true;
            StopCurrentWaitingAction();
            allowStoppingAnimExecution = false;
            allowContinuingAnimExecution = true;
          }
        }
      }
    }
    
    if (currentToolAnimStepIndex >= 4 || (!currentExaminationStep.userHasStartedInteractionThisStep)) {
      allowStoppingAnimExecution = false;
      allowContinuingAnimExecution = false;
      currentInstrument.SetDraggingSupportEnabled(false);
      if (!CancelledCurrentAction()) {
        yield return new WaitForSeconds(0.2f);
      }
      if (!CancelledCurrentAction()) {
        scissors.StopCutting();
      }
      if (!CancelledCurrentAction()) {
        SetNextExaminationStep();
      } else {
        yield return null;
      }
    }
  }
    
  /// <summary>
  /// Scalpel action. It reaches in, cuts with two small moves relative to scissorsTarget, lowers
  /// the hose if shown, optionally cuts grass, then parents the scalpel to the tray and ends the
  /// step.
  /// </summary>
  public IEnumerator FillScalpel() {
    wordWithBlanks.text = string.Empty;
    patient.eyesTarget = currentInstrument.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    if (!CancelledCurrentAction()) yield return new WaitForSeconds(0.3f);
    if (!CancelledCurrentAction()) {
      if (!currentInstrument.hasReachedInPosition) {
        currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(PointWithXYOffset(scissorsTarget.gameObject, -0.5f, 0.8f), 1.2f, 0f, iTween.EaseType.easeOutExpo);
        yield return new WaitForSeconds(0.2f);
        currentInstrument.SwitchToPatientLayer();
        yield return new WaitForSeconds(0.5f);
        
        AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
        yield return new WaitForSeconds(0.6f);
        currentInstrument.hasReachedInPosition = true;
      }
      currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(PointWithXYOffset(scissorsTarget.gameObject, -0.6f, 1.1f), 1.2f, 0f, iTween.EaseType.easeOutExpo);
      currentInstrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(25f, 0.2f, 0f, iTween.EaseType.easeOutExpo);
      yield return new WaitForSeconds(1.3f);
      currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(PointWithXYOffset(scissorsTarget.gameObject, -0.6f, 0.5f), 1f, 0f, iTween.EaseType.easeOutExpo);
      
      yield return new WaitForSeconds(0.2f);
      
      if (hoseBottomGO && hoseBottomGO.transform.parent.gameObject.active) {
        AudioLib.instance.PlaySFX(instance.currentExaminationStep.sfxListOnInstrumentUse, false);
        currentInstrument.SetDraggingSupportEnabled(false);
        instance.OnInstrumentActionComplete(currentInstrument.transform.position);
        allowContinuingAnimExecution = false;
        allowStoppingAnimExecution = false;
        hoseBottomGO.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector3(hoseBottomGO.transform.position.x, -5f, 0f), 2.7f, 0f, iTween.EaseType.easeOutExpo);
      }
    }

    yield return new WaitForSeconds(0.2f);
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(1f);
    }
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(0.2f);
    }
    if (!CancelledCurrentAction()) {
      if (patientType == PatientType.Normal && grass.transform.parent.gameObject.active) {
        yield return StartCoroutine(grass.GetCut());
      }
    }

    if (!CancelledCurrentAction()) {
      // The cast throws if the current instrument is not a Scalpel. The null check only matters
      // when currentInstrument itself is null.
      Scalpel scalpel = (Scalpel)currentInstrument;
      if (scalpel != null) {
        scalpel.alreadyTriggeredComplete = true;
      }
      currentInstrument.transform.parent = tray.transform;
      SetNextExaminationStep();
    } else {
      yield return null;
    }
  }
    
  public IEnumerator ActionGoToNextStep() {
    Debug.Log("ActionGoToNextStep()");
    yield return new WaitForSeconds(1f);
    SetNextExaminationStep();
  }
  
  /// <summary>
  /// Cotton swab action in phases. Phase 0 moves in, phases 1 to 4 wobble and dirty the swab in 0.5
  /// s slices that stop early once the user interacts, and phase 3 or above ends the step.
  /// </summary>
  public virtual IEnumerator UseCottonSwab() {
    wordWithBlanks.text = string.Empty;
    Swab swab = (Swab)currentInstrument;
    swab.dirt = cottonSwabDirtToClean;
    patient.eyesTarget = swab.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    
    if (currentToolAnimStepIndex == 0 && !currentInstrument.hasReachedInPosition) {
      if (!CancelledCurrentAction()) yield return new WaitForSeconds(0.3f);
      if (!CancelledCurrentAction()) {
        swab.GetOrAddComponent<PositionTweenable>().TweenXYPosition(swabTarget, 1.5f, 0f, iTween.EaseType.easeOutExpo);
        swab.GetOrAddComponent<RotationTweenable>().TweenZRotation(10.92555f, 1.5f, 0f, iTween.EaseType.easeOutExpo);
      }
      if (!CancelledCurrentAction()) {
        yield return new WaitForSeconds(2f);
      }
      currentInstrument.hasReachedInPosition = true;

      if (currentExaminationStep.userHasStartedInteractionThisStep) {
        yield return null;
      
        allowStoppingAnimExecution = true;
        allowContinuingAnimExecution = true;
        StopCurrentWaitingAction();
      } else {
        currentToolAnimStepIndex = 1;
      }
    }
    
    if ((currentToolAnimStepIndex > 0 && currentToolAnimStepIndex < 5) || !currentExaminationStep.userHasStartedInteractionThisStep) {
      allowStoppingAnimExecution = false;
      if (!CancelledCurrentAction()) {
        swab.GetComponent<WanderAround>().Wobble(true, true, true);
        AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
        swab.GetDirty();
      }

      if (!CancelledCurrentAction()) {
        allowStoppingAnimExecution = true;
        yield return new WaitForSeconds(0.5f);
      }
      if (!currentExaminationStep.userHasStartedInteractionThisStep) {
        yield return new WaitForSeconds(0.5f);
      }
      if (!currentExaminationStep.userHasStartedInteractionThisStep) {
        yield return new WaitForSeconds(0.5f);
      }
      if (!currentExaminationStep.userHasStartedInteractionThisStep) {
        yield return new WaitForSeconds(0.5f);
      }
      if (!CancelledCurrentAction()) {
        swab.GetComponent<WanderAround>().Wobble(false, true, true);
      }

      

      if (currentExaminationStep.userHasStartedInteractionThisStep && currentToolAnimStepIndex < 3) {
        yield return new WaitForSeconds(0.51f);

        allowStoppingAnimExecution = true;
        StopCurrentWaitingAction();
        allowStoppingAnimExecution = false;
        allowContinuingAnimExecution = true;
      }
    }
    if (currentToolAnimStepIndex >= 3 || (!currentExaminationStep.userHasStartedInteractionThisStep)) {
      currentInstrument.SetDraggingSupportEnabled(false);
      allowStoppingAnimExecution = false;
      allowContinuingAnimExecution = false;
      if (!CancelledCurrentAction()) {
        yield return new WaitForSeconds(0.3f);
      }
      if (!CancelledCurrentAction()) {
        SetNextExaminationStep();
      } else {
        yield return null;
      }
    }
  }
  
  /// <summary>
  /// The bandage doesn't end the step itself. ZoomOut runs after timeBeforeZoomOut and advances the
  /// step when it is done.
  /// </summary>
  IEnumerator FillCover() {
    wordWithBlanks.text = string.Empty;
    patient.eyesTarget = currentInstrument.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    if (currentToolAnimStepIndex == 0 && !currentInstrument.hasReachedInPosition) {
      if (!CancelledCurrentAction()) {
        currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(bandageTarget, 1.5f, 0f, iTween.EaseType.easeOutExpo);
      }
      if (!CancelledCurrentAction()) {
        yield return new WaitForSeconds(1.2f);
        AudioLib.instance.PlaySFX(instance.currentExaminationStep.sfxListOnInstrumentUse, false);
        yield return new WaitForSeconds(0.4f);
      }
      currentInstrument.hasReachedInPosition = true;
      AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
    }
    if (!CancelledCurrentAction()) {
      word.gameObject.SetActive(false);
      allowStoppingAnimExecution = false;
      allowContinuingAnimExecution = false;
      instance.OnInstrumentActionComplete(currentInstrument.transform.position);
      Invoke("ZoomOut", timeBeforeZoomOut);
    } else {
      yield return null;
    }
  }
  
  IEnumerator PlugWithCork() {
    wordWithBlanks.text = string.Empty;
    patient.eyesTarget = currentInstrument.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(0.3f);
    }
    if (!CancelledCurrentAction()) {
      if (!currentInstrument.hasReachedInPosition) {
        currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(PointWithXYOffset(corkTarget.gameObject, 0.05f, 0f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
        yield return new WaitForSeconds(0.3f);
        // Sorting order 54 is set both on arrival and afterwards, so the cork keeps that order
        // even when it was already in place.
        currentInstrument.SwitchToPatientLayer(54);
        yield return new WaitForSeconds(1.5f);
        currentInstrument.hasReachedInPosition = true;
        AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
      }
      currentInstrument.SwitchToPatientLayer(54);
      currentInstrument.GetOrAddComponent<ScaleTweenable>().TweenScale(0.8f, 1f, 0f, iTween.EaseType.easeOutQuad);
      currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(PointWithXYOffset(corkTarget.gameObject, -0.35f, 0.22f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
    }
    if (!CancelledCurrentAction()) {
      AudioLib.instance.PlaySFX(instance.currentExaminationStep.sfxListOnInstrumentCompleted, false);
      instance.OnInstrumentActionComplete(currentInstrument.transform.position);
      yield return new WaitForSeconds(1.6f);
      allowContinuingAnimExecution = false;
      allowStoppingAnimExecution = false;
      currentInstrument.SetDraggingSupportEnabled(false);
    }
    if (!CancelledCurrentAction()) {
      word.gameObject.SetActive(false);
      Invoke("ZoomOut", timeBeforeZoomOut);
    } else {
      yield return null;
    }
  }
    
  public void PullToMagnet() {
    StartCoroutine(PullToMagnetCoroutine());
  }
  
  /// <summary>
  /// The hose handle is pulled to the magnet's connection point, and after 1.4 s it is parented to
  /// the magnet and moved to the tray layer.
  /// </summary>
  IEnumerator PullToMagnetCoroutine() {
    AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
    allowContinuingAnimExecution = false;
    currentInstrument.SetDraggingSupportEnabled(false);
    allowStoppingAnimExecution = false;
    yield return new WaitForSeconds(0.6f);
    Magnet magnet = (Magnet)currentInstrument;
    hoseHandleContainerGO.GetOrAddComponent<PositionTweenable>().TweenXYPosition(magnet.connectionPoint, 1.2f, 0f, iTween.EaseType.easeOutExpo);
    yield return new WaitForSeconds(1.2f);
    AudioLib.instance.PlaySFX(instance.currentExaminationStep.sfxListOnInstrumentCompleted, false);
    instance.OnInstrumentActionComplete(currentInstrument.transform.position);
    yield return new WaitForSeconds(0.2f);
    hoseHandleContainerGO.transform.parent = currentInstrument.transform;
    hoseHandle.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "DoctorTray";
    hoseHandleDS.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "DoctorTray";
    hoseTop.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "DoctorTray";
  }

  /// <summary>
  /// Magnet action. PullToMagnet runs alongside, and this coroutine waits 2 s for it before
  /// reparenting and advancing. Unlike most actions it advances even when cancelled.
  /// </summary>
  IEnumerator UseMagnet() {
    wordWithBlanks.text = string.Empty;
    patient.eyesTarget = currentInstrument.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(0.3f);
    }
    if (!CancelledCurrentAction() && !currentInstrument.hasReachedInPosition) {
      currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(magnetTarget, 1.5f, 0f, iTween.EaseType.easeOutExpo);
      yield return new WaitForSeconds(1.5f);
      PullToMagnet();
      currentInstrument.hasReachedInPosition = true;
    }
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(2f);
    } else {
      yield return null;
    }

    currentExaminationStep.instrument.transform.parent = tray.transform;
    hoseHandleContainerGO.transform.parent = currentInstrument.transform;
    
    SetNextExaminationStep();
  }
  
  public void PopBalloon() {
    allowContinuingAnimExecution = false;
    Syringe syringe = (Syringe)currentInstrument;
    instance.OnInstrumentActionComplete(syringe.connectionPoint.transform.position);
    allowStoppingAnimExecution = false;
    StartCoroutine(PopBalloonCoroutine());
  }
  
  /// <summary>
  /// The 0.1 s wait comes after the rib is unparented. Wobbly is disabled only after that, and its
  /// tweens are stopped before the new rotation and position tweens begin.
  /// </summary>
  IEnumerator PopBalloonCoroutine() {
    balloon.gameObject.SetActive(false);
    balloonPop.SetActive(true);
    AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.sfxListOnInstrumentUse);
    balloonString.SetActive(false);
    balloon_DS.SetActive(false);
    floatingRib.gameObject.transform.parent = null;
    yield return new WaitForSeconds(0.1f);
    floatingRib.gameObject.GetComponent<Wobbly>().enabled = false;
    
    iTween.Stop(floatingRib.gameObject);
    floatingRib.gameObject.GetOrAddComponent<RotationTweenable>().TweenZRotation(-50f, 1f, 0f, iTween.EaseType.easeOutExpo);
    floatingRib.SetFace(FaceControl.Face.Worried);
    floatingRib.gameObject.GetOrAddComponent<PositionTweenable>().TweenXYPosition(floatingRibRibCageBottomTarget, 1.5f, 0f, iTween.EaseType.easeOutExpo);
    balloonPop.SetActive(false);
  }
  
  IEnumerator UseSyringe() {
    patient.eyesTarget = currentInstrument.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(0.3f);
    }
    if (!CancelledCurrentAction()) {
      if (!currentInstrument.hasReachedInPosition) {
        currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(PointWithXYOffset(balloon.gameObject, 2f, -0.5f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
        yield return new WaitForSeconds(1.55f);
        iTween.Stop(currentInstrument.gameObject);
        
        currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(PointWithXYOffset(balloon.gameObject, 2.4f, -0.5f), 0.25f, 0f, iTween.EaseType.easeOutExpo);
        yield return new WaitForSeconds(0.3f);
        currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(PointWithXYOffset(balloon.gameObject, 0.9f, -0.5f), 0.75f, 0f, iTween.EaseType.easeOutExpo);
        AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
        yield return new WaitForSeconds(0.35f);
        currentInstrument.hasReachedInPosition = true;
      }
      PopBalloon();
      yield return new WaitForSeconds(1.6f);
    }
    if (CancelledCurrentAction()) {
      yield return null;
    }

    SetNextExaminationStep();
  }

  public void AttachClampToBrokenBone() {
    Debug.Log("AttachClampToBrokenBone()");
    if (clamp != null && tromBONE_Slide_CRACKED != null) {
      clamp.gameObject.transform.parent = tromBONE_Slide_CRACKED.transform;
    }
  }
  
  /// <summary>
  /// Forceps action. It tweens to instrumentTargets[0], grips the attach target, then moves to
  /// instrumentTargets[1] unless the user has taken over. Individual sprite parts copy the rotation
  /// of the matching parts on the target's own forceps, so both must have the same number of sprite
  /// renderers. The ribs case skips that per-part rotation.
  /// </summary>
  IEnumerator UseForceps() {
    Debug.Log("UseForceps()");

    AttachClampToBrokenBone();
    
    Forceps forceps = (Forceps)currentInstrument;
    forceps.targetIn = forcepsTarget;
    if (displayName == "xrayBoyBrokenRibs") {
      forceps.attachTarget = floatingRib.transform;
    } else {
      forceps.attachTarget = tromBONE_Slide_CRACKED.transform;
    }

    
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    
    
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(0.3f);
    }
    if (!CancelledCurrentAction()) {
      currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(currentExaminationStep.instrumentTargets[0].gameObject.transform, 1.5f, 0f, iTween.EaseType.easeOutExpo);
      if (displayName != "xrayBoyBrokenRibs") {
        currentInstrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(currentExaminationStep.instrumentTargets[0].gameObject.transform.localEulerAngles.z, 1f, 0f, iTween.EaseType.easeOutExpo);
        for (int i = 0; i < currentInstrument.spriteRenderers.Length; i++) {
          currentInstrument.spriteRenderers[i].GetOrAddComponent<RotationTweenable>().TweenZRotation(currentExaminationStep.instrumentTargets[0].GetInstrumentByType(InstrumentType.Forceps).spriteRenderers[i].gameObject.transform.eulerAngles.z, 1f, 0f, iTween.EaseType.easeOutExpo);
        }
      }
    }
    if (!CancelledCurrentAction()) {
      allowContinuingAnimExecution = false;
      allowStoppingAnimExecution = false;
      yield return new WaitForSeconds(1.6f);
      forceps.AttachTarget();
      yield return new WaitForSeconds(0.1f);
    
      // If the user starts dragging, automatic completion stops here. The step is left for the
      // interaction code to finish.
      if (!instance.userStartedDraggingInstrumentFromTray && !instance.currentExaminationStep.userHasStartedInteractionThisStep) {
        currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(currentExaminationStep.instrumentTargets[1].gameObject.transform, 1.5f, 0f, iTween.EaseType.easeOutExpo);
        currentInstrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(currentExaminationStep.instrumentTargets[1].gameObject.transform.localEulerAngles.z, 1f, 0f, iTween.EaseType.easeOutExpo);
        if (displayName != "xrayBoyBrokenRibs") {
          for (int i = 0; i < currentInstrument.spriteRenderers.Length; i++) {
            currentInstrument.spriteRenderers[i].GetOrAddComponent<RotationTweenable>().TweenZRotation(currentExaminationStep.instrumentTargets[1].GetInstrumentByType(InstrumentType.Forceps).spriteRenderers[i].gameObject.transform.eulerAngles.z, 1f, 0f, iTween.EaseType.easeOutExpo);
          }
        }
        yield return new WaitForSeconds(1.6f);
        
        if (!instance.currentExaminationStep.userHasStartedInteractionThisStep) {
          allowContinuingAnimExecution = false;
          allowStoppingAnimExecution = false;
          if (displayName == "xrayBoyTrombone") {
            tromBONE_Slide_CRACKED.transform.parent = null;
            tromBONE_Slide_CRACKED.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(tromBONE_Slide_CRACKED.transform.localPosition.x, tromBONE_Slide_CRACKED.transform.localPosition.y - 10f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
          }
        }
        
        yield return new WaitForSeconds(1.3f);
        if (instance.displayName == "xrayBoyBrokenRibs") {
          AudioLib.instance.PlaySFX(instance.currentExaminationStep.sfxListOnInstrumentUse[2], false);
        }
        yield return new WaitForSeconds(0.3f);
        
        if (!instance.userStartedDraggingInstrumentFromTray && !instance.currentExaminationStep.userHasStartedInteractionThisStep) {
          instance.OnInstrumentActionComplete(currentInstrument.transform.position);
          if (instance.displayName == "xrayBoyBrokenRibs") {
            floatingRib.SetFace(FaceControl.Face.Neutral);
          }
          currentInstrument.gameObject.transform.parent = null;
          if (instance.displayName == "xrayBoyBrokenRibs") {
            floatingRib.transform.parent = null;
          }
          forceps.instrumentActionCompleted = true;
        }
      }
      
      if (currentExaminationStep.instrumentTargets.Count > 2) currentInstrument.SwitchToPatientLayer();
      
      if (displayName == "xrayBoyTrombone") {
        healed_Bone_Arm.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(3.442f, 0.113f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
        yield return new WaitForSeconds(1.6f);
      }
    }
    if (!CancelledCurrentAction()) {
      currentInstrument.transform.parent = tray.transform;
    } else {
      yield return null;
    }

    if (!instance.userStartedDraggingInstrumentFromTray && !instance.currentExaminationStep.userHasStartedInteractionThisStep) {
      SetNextExaminationStep();
    }
  }
  
  public IEnumerator UseBigBandage() {
    patient.eyesTarget = currentInstrument.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(0.3f);
    }
    if (!CancelledCurrentAction()) {
      currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(-2.51f, -2.026f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
    }
    if (!CancelledCurrentAction()) {
      allowContinuingAnimExecution = false;
      allowStoppingAnimExecution = false;
      yield return new WaitForSeconds(0.3f);
      yield return new WaitForSeconds(1.3f);
      currentInstrument.gameObject.SetActive(false);
      bigBandageAnimation.gameObject.SetActive(true);
      yield return new WaitForSeconds(0.3f);
      AudioLib.instance.PlaySFX(currentExaminationStep.sfxListOnInstrumentUse, false);
      yield return new WaitForSeconds(1f);
      bandageWrap1.transform.parent = null;
      bandageWrap2.transform.parent = null;
      bandageWrap3.transform.parent = null;
      bandageWrap4.transform.parent = null;
      bigBandageAnimation.enabled = false;
      instance.OnInstrumentActionComplete(currentInstrument.transform.position);
      bigBandageAnimation.gameObject.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(2.66f, -4.07f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
      yield return new WaitForSeconds(0.2f);
      bigBandageAnimation.gameObject.GetComponent<DoctorInstrument>().SwitchToTrayLayer();
      yield return new WaitForSeconds(1.6f);
      bigBandageAnimation.gameObject.transform.parent = tray.transform;
    }
    if (!CancelledCurrentAction()) {
      word.gameObject.SetActive(false);
      Invoke("ZoomOut", timeBeforeZoomOut);
    } else {
      yield return null;
    }
  }

  void StopTromboneArmAnim() {
    StopCoroutine("AnimateTromboneArm");
    tromBONE_Bell_Music.SetActive(false);
    iTween.Stop(tromBONE_Slide);
    iTween.Stop(healed_Bone_Arm);
    SetMusicNoteEnabled(0, false);
    SetMusicNoteEnabled(1, false);
    SetMusicNoteEnabled(2, false);
    SetMusicNoteEnabled(3, false);
  }
  void SetMusicNoteEnabled(int targetIndex, bool shouldBe) {
    Animator animatorToCheck = musicNoteAnimators[targetIndex];
    if (shouldBe) {
      animatorToCheck.gameObject.SetActive(true);
      animatorToCheck.Play("animatedMusicNote" + (targetIndex + 1));
    } else {
      animatorToCheck.StopPlayback();
      animatorToCheck.gameObject.SetActive(false);
    }
  }
  /// <summary>
  /// Plays one slide stroke as a ping-pong tween. It cycles through the music note animators in
  /// turn and restarts itself by name until the bone is clamped. StopTromboneArmAnim stops it by
  /// the same name, so both must be started by name.
  /// </summary>
  IEnumerator AnimateTromboneArm() {
    tromBONE_Slide_CRACKED.SetActive(false);
    tromBONE_Slide.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(tromBONE_Slide.transform.localPosition.x - 1.37f, tromBONE_Slide.transform.localPosition.y), 0.8f, 0f, iTween.EaseType.easeInOutExpo, iTween.LoopType.pingPong);
    yield return new WaitForSeconds(0.04f);
    healed_Bone_Arm.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(healed_Bone_Arm.transform.localPosition.x - 1.37f, healed_Bone_Arm.transform.localPosition.y), 0.8f, 0f, iTween.EaseType.easeInOutExpo, iTween.LoopType.pingPong);
    tromBONE_Bell_Music.SetActive(true);
    AudioLib.instance.PlaySFX(currentExaminationStep.sfxListOnInstrumentUse[Random.Range(0, 4)], false);
    SetMusicNoteEnabled(targetMusicNoteIndex, true);
    // The note index wraps to 0 after the last animator, so each stroke shows the next note.
    targetMusicNoteIndex++;
    if (targetMusicNoteIndex > musicNoteAnimators.Count - 1) {
      targetMusicNoteIndex = 0;
    }
    yield return new WaitForSeconds(0.8f);
    tromBONE_Bell_Music.SetActive(false);
    yield return new WaitForSeconds(0.8f);
    StopTromboneArmAnim();
    if (!alreadyClampedBone) {
      StartCoroutine("AnimateTromboneArm");
    }
  }
  public List<Animator> musicNoteAnimators = new List<Animator>();
  private int targetMusicNoteIndex = 0;
  private bool alreadyClampedBone = false;
  /// <summary>
  /// Clamp action. The clamp is unparented so that it stays on the bone. The arm animation is
  /// stopped, then both slide parts tween back to the positions recorded in ZoomInCoroutine.
  /// </summary>
  IEnumerator UseClamp() {
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    
    clamp = currentInstrument;
    
    if (!currentInstrument.hasReachedInPosition) {
      if (!CancelledCurrentAction()) {
        AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
        yield return new WaitForSeconds(0.3f);
      }
      if (!CancelledCurrentAction()) {
        currentInstrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(7.47f, -1.34f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
      }
      currentInstrument.hasReachedInPosition = true;
    }
    
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(0.2f);
      currentExaminationStep.instrument.SwitchToPatientLayer();
      currentInstrument.gameObject.transform.parent = null;
      currentExaminationStep.instrument.gameObject.transform.parent = null;

      AudioLib.instance.PlaySFX(currentExaminationStep.sfxListOnInstrumentUse[4], false);
      alreadyClampedBone = true;
      allowContinuingAnimExecution = false;
      allowStoppingAnimExecution = false;
      currentInstrument.SetDraggingSupportEnabled(false);
      StopTromboneArmAnim();
      yield return new WaitForSeconds(1.1f);
      tromBONE_Slide.GetOrAddComponent<PositionTweenable>().TweenXYPosition(tromBONE_SlideOrgPos, 0.3f, 0f, iTween.EaseType.easeOutExpo);
      healed_Bone_Arm.GetOrAddComponent<PositionTweenable>().TweenXYPosition(healed_Bone_ArmOrgPos, 0.3f, 0f, iTween.EaseType.easeOutExpo);
    } else {
      yield return null;
    }
    SetNextExaminationStep();
  }
  
  
  Vector2 tromBONE_SlideOrgPos;
  Vector2 healed_Bone_ArmOrgPos;
  public GameObject tromBONE_OL_01;
  public GameObject musicNote1;
  public GameObject musicNote2;
  public GameObject musicNote3;
  public GameObject musicNote4;

  /// <summary>
  /// Null for the first two step indexes, because the index minus one must be above 0.
  /// </summary>
  public ExaminationStep previousExaminationStep {
    get {
      ExaminationStep result = null;
      if (currentExaminationStepIndex - 1 > 0 && examinationSteps.Count >= currentExaminationStepIndex) {
        result = examinationSteps[currentExaminationStepIndex - 1];
      }
      return result;
    }
  }

  /// <summary>
  /// Same bounds as previousExaminationStep: null while the current index is 0 or 1.
  /// </summary>
  public DoctorInstrument previousInstrument {
    get {
      DoctorInstrument result = null;
      if (currentExaminationStepIndex - 1 > 0 && examinationSteps.Count >= currentExaminationStepIndex) {
        result = examinationSteps[currentExaminationStepIndex - 1].instrument;
      }
      return result;
    }
  }
  
  public void CrackTheBone() {
    if (!currentInstrument.instrumentActionCompleted) {
      allowStoppingAnimExecution = false;
      allowContinuingAnimExecution = false;
      AudioLib.instance.PlaySFX(currentExaminationStep.sfxListOnInstrumentUse, false);
      smokePuffParticleSystem.gameObject.SetActive(true);
      tromBONE_Slide_CRACKED.SetActive(true);
      tromBONE_Slide.SetActive(false);
    }
  }
  
  public ParticleSystem smokePuffParticleSystem;
  
  /// <summary>
  /// Hammer action in phases: 0 moves in, 1 raises the hammer, 2 swings, 3 cracks the bone and ends
  /// the step. Rotations are relative (last argument true), so each swing adds to the previous
  /// angle.
  /// </summary>
  public IEnumerator UseHammer() {
    Debug.Log("UseHammer(),currentToolAnimStepIndex:" + currentToolAnimStepIndex);

    wordWithBlanks.text = string.Empty;
    patient.eyesTarget = currentInstrument.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    
    if (!CancelledCurrentAction()) {
      if (!currentInstrument.hasReachedInPosition) {
        if (!CancelledCurrentAction()) {
          yield return new WaitForSeconds(0.3f);
        }
        currentExaminationStep.instrument.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(6.66f, 0.52f), 1.2f, 0f, iTween.EaseType.easeOutExpo);
        yield return new WaitForSeconds(0.2f);
        currentExaminationStep.instrument.SwitchToPatientLayer();
        yield return new WaitForSeconds(0.8f);
        AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
        yield return new WaitForSeconds(0.3f);
        currentInstrument.hasReachedInPosition = true;
        if (currentExaminationStep.userHasStartedInteractionThisStep) {
          yield return null;
        
          allowStoppingAnimExecution = true;
          allowContinuingAnimExecution = true;
          StopCurrentWaitingAction();
        } else if (currentToolAnimStepIndex == 0) {
          currentToolAnimStepIndex = 1;
        }
      }
      
      if (currentToolAnimStepIndex == 1 || (!currentExaminationStep.userHasStartedInteractionThisStep)) {
        allowStoppingAnimExecution = false;
        yield return new WaitForSeconds(0.4f);
        currentExaminationStep.instrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(-25f, 0.2f, 0f, iTween.EaseType.easeOutExpo, true);
        yield return new WaitForSeconds(0.4f);
        
        if (currentExaminationStep.userHasStartedInteractionThisStep) {
          allowStoppingAnimExecution = true;
          allowContinuingAnimExecution = true;
          StopCurrentWaitingAction();
        }
      }
      
      if (currentToolAnimStepIndex == 2 || (!currentExaminationStep.userHasStartedInteractionThisStep)) {
        allowStoppingAnimExecution = false;
        currentExaminationStep.instrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(31.47f, 0.2f, 0f, iTween.EaseType.easeOutExpo, true);
        yield return new WaitForSeconds(0.3f);
        currentExaminationStep.instrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(350f, 0.2f, 0f, iTween.EaseType.easeOutExpo, true);
        yield return new WaitForSeconds(0.6f);
        currentExaminationStep.instrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(-30.47f, 0.2f, 0f, iTween.EaseType.easeOutExpo, true);
        yield return new WaitForSeconds(0.4f);
        
        if (currentExaminationStep.userHasStartedInteractionThisStep) {
          allowStoppingAnimExecution = true;
          allowContinuingAnimExecution = true;
          StopCurrentWaitingAction();
        }
      }
      
      if (currentToolAnimStepIndex == 3 || (!currentExaminationStep.userHasStartedInteractionThisStep)) {
        allowStoppingAnimExecution = false;
        currentExaminationStep.instrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(32.47f, 0.2f, 0f, iTween.EaseType.easeOutExpo, true);
        yield return new WaitForSeconds(0.3f);
        CrackTheBone();
        
        currentExaminationStep.instrument.GetOrAddComponent<RotationTweenable>().TweenZRotation(-20f, 0.2f, 0f, iTween.EaseType.easeOutExpo, true);
        allowContinuingAnimExecution = false;
        allowStoppingAnimExecution = false;
        currentInstrument.SetDraggingSupportEnabled(false);
        yield return new WaitForSeconds(0.3f);
      }
    }
    
    if (!CancelledCurrentAction()) {
      if (currentToolAnimStepIndex == 3 || (!currentExaminationStep.userHasStartedInteractionThisStep)) {
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForSeconds(0.1f);
        
        // The instrument from the previous step is parented to the cracked slide so it moves with
        // the bone.
        previousInstrument.transform.parent = tromBONE_Slide_CRACKED.transform;
        
        SetNextExaminationStep();
      }
    } else {
      yield return null;
    }
  }
  
  IEnumerator UseTongueEmpty() {
    yield return null;
  }
  
  IEnumerator UseTongue() {
    Debug.Log("UseTongue()");
    yield return new WaitForSeconds(1f);
    SetNextExaminationStep();
  }
  
  IEnumerator UsePins() {
    patient.eyesTarget = currentInstrument.transform;
    patient.eyesTargetOffset = new Vector3(-0.52f, -1f, 0f);
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(0.3f);
    }
    if (!CancelledCurrentAction()) {
      AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
      allowContinuingAnimExecution = false;
      allowStoppingAnimExecution = false;
      currentInstrument.SetDraggingSupportEnabled(false);
      smallPin.transform.parent = null;
      largePin.transform.parent = null;
      smallPin.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(5.972f, -0.22f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
      yield return new WaitForSeconds(0.5f);
      AudioLib.instance.PlaySFX(currentExaminationStep.sfxListOnInstrumentUse[0], false);
      yield return new WaitForSeconds(0.2f);
      largePin.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(4.32f, 0.32f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
      yield return new WaitForSeconds(0.2f);
      currentExaminationStep.instrument.SwitchToPatientLayer();
      yield return new WaitForSeconds(0.4f);
      largePin.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(5.32f, 0.32f), 1.5f, 0f, iTween.EaseType.easeOutExpo);
    }
    if (!CancelledCurrentAction()) {
      yield return new WaitForSeconds(0.5f);
      AudioLib.instance.PlaySFX(currentExaminationStep.sfxListOnInstrumentUse[1], false);
      yield return new WaitForSeconds(0.9f);
      instance.OnInstrumentActionComplete(largePin.transform.position);
      yield return new WaitForSeconds(0.2f);
      yield return new WaitForSeconds(1.5f);
    }
    if (!CancelledCurrentAction()) {
      currentExaminationStep.instrument.transform.parent = null;
      tray.closeVowelsTray();
      Invoke("ZoomOut", timeBeforeZoomOut);
    } else {
      yield return null;
    }
  }
  
  Vector3 PointWithXOffset(Vector3 point, float xOffset) {
    return new Vector3(point.x + xOffset, point.y, point.z);
  }
  
  Vector3 PointWithYOffset(Vector3 point, float yOffset) {
    return new Vector3(point.x, point.y + yOffset, point.z);
  }
  
  Vector3 PointWithXYOffset(Vector3 point, float xOffset, float yOffset) {
    return new Vector3(point.x + xOffset, point.y + yOffset, point.z);
  }

  Vector3 PointWithXYOffset(GameObject theGameObject, float xOffset, float yOffset) {
    Vector3 point = theGameObject.transform.position;
    return new Vector3(point.x + xOffset, point.y + yOffset, point.z);
  }

  // girl

  public void SetEyeMovementOn(GirlExaminationObjects.FaceType faceType, GameObject lookTarget) {
    patient.disableEyeMovement = true;
    patientEye.MoveToCenter();
        
    if (faceType == GirlExaminationObjects.FaceType.SoreThroat) {
      girlExaminationObjects.soreThroatLeftEye.lookTarget = lookTarget;
      girlExaminationObjects.soreThroatRightEye.lookTarget = lookTarget;
      girlExaminationObjects.soreThroatLeftEye.isActive = true;
      girlExaminationObjects.soreThroatRightEye.isActive = true;
    } else if (faceType == GirlExaminationObjects.FaceType.Fever) {
      girlExaminationObjects.feverLeftEye.lookTarget = lookTarget;
      girlExaminationObjects.feverRightEye.lookTarget = lookTarget;
      girlExaminationObjects.feverLeftEye.isActive = true;
      girlExaminationObjects.feverRightEye.isActive = true;
    } else if (faceType == GirlExaminationObjects.FaceType.Donut) {
      girlExaminationObjects.donutLeftEye.lookTarget = lookTarget;
      girlExaminationObjects.donutRightEye.lookTarget = lookTarget;
      girlExaminationObjects.donutLeftEye.isActive = true;
      girlExaminationObjects.donutRightEye.isActive = true;
    } else if (faceType == GirlExaminationObjects.FaceType.HairBugs) {
      girlExaminationObjects.hairLeftEye.lookTarget = lookTarget;
      girlExaminationObjects.hairRightEye.lookTarget = lookTarget;
      girlExaminationObjects.hairLeftEye.isActive = true;
      girlExaminationObjects.hairRightEye.isActive = true;
    }
  }
  
  public void SetEyeMovementOff(GirlExaminationObjects.FaceType faceType) {
    patient.disableEyeMovement = false;
    patientEye.MoveToCenter();
    
    if (faceType == GirlExaminationObjects.FaceType.SoreThroat) {
      girlExaminationObjects.soreThroatLeftEye.isActive = false;
      girlExaminationObjects.soreThroatRightEye.isActive = false;
      girlExaminationObjects.soreThroatLeftEye.MoveToCenter();
      girlExaminationObjects.soreThroatRightEye.MoveToCenter();
    } else if (faceType == GirlExaminationObjects.FaceType.Fever) {
      girlExaminationObjects.feverLeftEye.isActive = false;
      girlExaminationObjects.feverRightEye.isActive = false;
      girlExaminationObjects.feverLeftEye.MoveToCenter();
      girlExaminationObjects.feverRightEye.MoveToCenter();
    } else if (faceType == GirlExaminationObjects.FaceType.Donut) {
      girlExaminationObjects.donutLeftEye.isActive = false;
      girlExaminationObjects.donutRightEye.isActive = false;
      girlExaminationObjects.donutLeftEye.MoveToCenter();
      girlExaminationObjects.donutRightEye.MoveToCenter();
    } else if (faceType == GirlExaminationObjects.FaceType.HairBugs) {
      girlExaminationObjects.hairLeftEye.isActive = false;
      girlExaminationObjects.hairRightEye.isActive = false;
      girlExaminationObjects.hairLeftEye.MoveToCenter();
      girlExaminationObjects.hairRightEye.MoveToCenter();
    }
  }
  
  IEnumerator Check() {
    girlExaminationObjects.tongueDepressorController.examinationController = this;
    girlExaminationObjects.tongueDepressorAction.closedMouth = girlExaminationObjects.soreThroatMouthClosed;
    girlExaminationObjects.tongueDepressorAction.openMouth = girlExaminationObjects.soreThroatMouthOpen;
    girlExaminationObjects.tongueDepressorAction.MoveToStartPositionAndBegin();
    
    mainCam.gameObject.GetOrAddComponent<SizeTweenable>().TweenSize(2.25f, 2f, 0f, iTween.EaseType.easeInOutQuad);
    yield return new WaitForSeconds(0.2f);
    mainCam.gameObject.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(0.8f, 0f), 2f, 0f, iTween.EaseType.easeInOutQuad);
  }
  
  public void EnableLightAndShowMonster() {
    StartCoroutine(EnableLightAndShowMonsterCoroutine());
  }
  
  /// <summary>
  /// Shows the monster with the light on and raises eyelids and brows by 0.2 and 0.15 for 3.5 s. It
  /// then restores the closed-light mouth and, 1.5 s later, the original face positions captured at
  /// the start.
  /// </summary>
  IEnumerator EnableLightAndShowMonsterCoroutine() {
    Flashlight flashlight = (Flashlight)currentInstrument;
    flashlight.SetLightEnabled(true);
    
    girlExaminationObjects.flashlightOff.SetActive(false);
    girlExaminationObjects.flashlightOn.SetActive(true);
    
    girlExaminationObjects.soreThroatMouthOpen.SetActive(false);
    girlExaminationObjects.soreThroatMouthOpenWithMonster.SetActive(true);
    SetEyeMovementOn(GirlExaminationObjects.FaceType.SoreThroat, girlExaminationObjects.soreThroatMouthOpenWithMonster);

    AudioLib.instance.PlayPatientVO(currentExaminationStep.patientVOListOnInstrumentUse);

    Vector3 originalLeftEyelidPosition = girlExaminationObjects.soreThroatLeftEyelid.transform.position;
    Vector3 originalRightEyelidPosition = girlExaminationObjects.soreThroatRightEyelid.transform.position;
    Vector3 newLeftEyelidPosition = originalLeftEyelidPosition;
    newLeftEyelidPosition.y += 0.2f;
    Vector3 newRightEyelidPosition = originalRightEyelidPosition;
    newRightEyelidPosition.y += 0.2f;
    Vector3 originalLeftEyebrowPosition = girlExaminationObjects.soreThroatLeftEyebrow.transform.position;
    Vector3 originalRightEyebrowPosition = girlExaminationObjects.soreThroatRightEyebrow.transform.position;
    Vector3 newLeftEyebrowPosition = originalLeftEyebrowPosition;
    newLeftEyebrowPosition.y += 0.15f;
    Vector3 newRightEyebrowPosition = originalRightEyebrowPosition;
    newRightEyebrowPosition.y += 0.15f;
    
    girlExaminationObjects.soreThroatLeftEyelid.GetOrAddComponent<PositionTweenable>().TweenXYPosition(newLeftEyelidPosition, 1f, 0f, iTween.EaseType.easeOutExpo);
    girlExaminationObjects.soreThroatRightEyelid.GetOrAddComponent<PositionTweenable>().TweenXYPosition(newRightEyelidPosition, 1f, 0f, iTween.EaseType.easeOutExpo);
    girlExaminationObjects.soreThroatLeftEyebrow.GetOrAddComponent<PositionTweenable>().TweenXYPosition(newLeftEyebrowPosition, 1f, 0f, iTween.EaseType.easeOutExpo);
    girlExaminationObjects.soreThroatRightEyebrow.GetOrAddComponent<PositionTweenable>().TweenXYPosition(newRightEyebrowPosition, 1f, 0f, iTween.EaseType.easeOutExpo);
    
    yield return new WaitForSeconds(3.5f);
    
    flashlight.SetLightEnabled(false);
    SetEyeMovementOff(GirlExaminationObjects.FaceType.SoreThroat);
    
    girlExaminationObjects.flashlightOff.SetActive(true);
    girlExaminationObjects.flashlightOn.SetActive(false);
    
    girlExaminationObjects.soreThroatMouthOpenWithMonster.SetActive(false);
    girlExaminationObjects.soreThroatMouthOpen.SetActive(true);
    
    yield return new WaitForSeconds(1.5f);

    girlExaminationObjects.soreThroatLeftEyelid.GetOrAddComponent<PositionTweenable>().TweenXYPosition(originalLeftEyelidPosition, 1f, 0f, iTween.EaseType.easeOutExpo);
    girlExaminationObjects.soreThroatRightEyelid.GetOrAddComponent<PositionTweenable>().TweenXYPosition(originalRightEyelidPosition, 1f, 0f, iTween.EaseType.easeOutExpo);
    girlExaminationObjects.soreThroatLeftEyebrow.GetOrAddComponent<PositionTweenable>().TweenXYPosition(originalLeftEyebrowPosition, 1f, 0f, iTween.EaseType.easeOutExpo);
    girlExaminationObjects.soreThroatRightEyebrow.GetOrAddComponent<PositionTweenable>().TweenXYPosition(originalRightEyebrowPosition, 1f, 0f, iTween.EaseType.easeOutExpo);
  }
  
  IEnumerator UseFlashlight() {
    girlExaminationObjects.flashlightController.examinationController = this;
    girlExaminationObjects.flashlightController.Begin();
    yield return true;
  }
  
  public void UseSpray() {
    StartCoroutine(UseSprayCoroutine());
  }

  IEnumerator UseSprayCoroutine() {
    yield return null;
  }
  
  IEnumerator Spray() {
    girlExaminationObjects.sprayAction.SetTrayPosition();
    girlExaminationObjects.sprayController.examinationController = this;
    girlExaminationObjects.sprayController.Begin();
    yield return true;
  }
  
  public IEnumerator ReturnBloodPressureToTray(Vector3 theTrayPosition, Vector3 theTrayAngles) {
    girlExaminationObjects.bloodPressureCuff.GetOrAddComponent<RotationTweenable>().TweenRotation(theTrayAngles, 1f, 0f, iTween.EaseType.easeOutExpo);
    girlExaminationObjects.bloodPressureCuff.GetOrAddComponent<PositionTweenable>().TweenPosition(theTrayPosition, 1f, 0f, iTween.EaseType.easeOutExpo);
    
    girlExaminationObjects.feverArm.GetOrAddComponent<RotationTweenable>().TweenRotation(new Vector3(0f, 0f, -25f), 1f, 0f, iTween.EaseType.easeOutExpo);
    
    yield return new WaitForSeconds(1.1f);
    SetNextExaminationStep();
  }
  
  IEnumerator CheckBloodPressure() {
    girlExaminationObjects.feverArm.GetOrAddComponent<RotationTweenable>().TweenRotation(new Vector3(0f, 0f, 35f), 1f, 0f, iTween.EaseType.easeOutExpo);

    SetEyeMovementOn(GirlExaminationObjects.FaceType.Fever, girlExaminationObjects.bloodPressureCuff);
    
    Vector3 cuffTrayPosition = girlExaminationObjects.bloodPressureCuff.transform.position;
    Vector3 cuffTrayAngles = girlExaminationObjects.bloodPressureCuff.transform.localEulerAngles;
    
    yield return new WaitForSeconds(0.75f);
    
    SetEyeMovementOn(GirlExaminationObjects.FaceType.Fever, girlExaminationObjects.bloodPressureCuff);
    
    girlExaminationObjects.bloodPressureCuff.GetOrAddComponent<RotationTweenable>().TweenRotation(new Vector3(0f, 0f, -48.53f), 1f, 0f, iTween.EaseType.easeOutExpo);
    girlExaminationObjects.bloodPressureCuff.GetOrAddComponent<PositionTweenable>().TweenPosition(new Vector3(3.8f, -3.67f, 0f), 1f, 0f, iTween.EaseType.easeOutExpo);
    
    yield return new WaitForSeconds(0.6f);
    
    AudioLib.instance.PlaySFX(instance.currentExaminationStep.sfxListOnInstrumentUse[1], false);
    
    yield return new WaitForSeconds(0.5f);
    
    girlExaminationObjects.bloodPressureController.bloodPressurePump = girlExaminationObjects.bloodPressurePump;
    girlExaminationObjects.bloodPressureController.bloodPressureDial = girlExaminationObjects.bloodPressureDial;
    girlExaminationObjects.bloodPressureController.trayPosition = cuffTrayPosition;
    girlExaminationObjects.bloodPressureController.trayAngles = cuffTrayAngles;
    girlExaminationObjects.bloodPressureController.examinationController = this;
    girlExaminationObjects.bloodPressureController.Begin();
  }
  
  /// <summary>
  /// Fever thermometer run: it goes into the mouth, the mercury rises to 0.65, rings show for 3 s,
  /// then it returns to theTrayPosition and the step advances. Clearing used lets the thermometer
  /// be taken again in the later step that UseThermometerAllBetter handles.
  /// </summary>
  public IEnumerator ThermometerAnimation(Vector3 theTrayPosition) {
    currentInstrument.gameObject.transform.parent = null;
    
    girlExaminationObjects.thermometer.GetOrAddComponent<PositionTweenable>().TweenPosition(girlExaminationObjects.thermometerMiddleTarget, 0.5f, 0f, iTween.EaseType.linear);
    
    SetEyeMovementOn(GirlExaminationObjects.FaceType.Fever, girlExaminationObjects.thermometer);
    
    yield return new WaitForSeconds(0.5f);
    
    currentInstrument.SwitchToPatientLayer();
    
    girlExaminationObjects.feverMouthSad.SetActive(false);
    girlExaminationObjects.thermometerMouth.SetActive(true);

    girlExaminationObjects.thermometer.GetOrAddComponent<PositionTweenable>().TweenPosition(girlExaminationObjects.thermometerTarget, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(0.5f);
    
    AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);

    yield return new WaitForSeconds(0.5f);

    AudioLib.instance.PlaySFX(instance.currentExaminationStep.sfxListOnInstrumentUse, false);

    Vector3 mercuryStartPosition = girlExaminationObjects.thermometerMercury.transform.localPosition;
    Vector3 mercuryLocalPosition = new Vector3(0.65f, 0f, 0f);
    iTween.MoveTo(girlExaminationObjects.thermometerMercury, iTween.Hash("position", mercuryLocalPosition, "islocal", true, "time", 1f, "easetype", "linear"));

    yield return new WaitForSeconds(1f);

    girlExaminationObjects.thermometerRings.shouldGenerateRings = true;

    yield return new WaitForSeconds(3f);

    girlExaminationObjects.thermometerRings.shouldGenerateRings = false;

    yield return new WaitForSeconds(2f);
    
    girlExaminationObjects.thermometer.GetOrAddComponent<PositionTweenable>().TweenPosition(girlExaminationObjects.thermometerMiddleTarget, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(0.5f);
    
    currentInstrument.SwitchToTrayLayer();
    
    girlExaminationObjects.feverMouthSad.SetActive(true);
    girlExaminationObjects.thermometerMouth.SetActive(false);
    
    girlExaminationObjects.thermometer.GetOrAddComponent<PositionTweenable>().TweenPosition(theTrayPosition, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(0.6f);
    
    SetEyeMovementOff(GirlExaminationObjects.FaceType.Fever);
    
    currentInstrument.gameObject.transform.parent = tray.transform;
    Debug.Log("USED THERMOMETER");
    SetEyeMovementOff(GirlExaminationObjects.FaceType.Fever);

    currentInstrument.used = false;
    SetNextExaminationStep();
  }
  
  IEnumerator UseThermometer() {
    girlExaminationObjects.thermometerController.examinationController = this;
    girlExaminationObjects.thermometerAction.SetTrayPosition();
    girlExaminationObjects.thermometerController.Begin();
    yield return true;
  }
  
  IEnumerator UseSponge() {
    girlExaminationObjects.spongeController.examinationController = this;
    girlExaminationObjects.spongeController.Begin();
    yield return true;
  }
  
  // girl spoon
  public IEnumerator MedicineFinishAnimation(Vector3 theTrayPosition) {
    Debug.Log("+++++++++++++++MedicineFinishAnimation()");
    girlExaminationObjects.medicineSpoon.GetOrAddComponent<PositionTweenable>().TweenPosition(girlExaminationObjects.spoonMiddleTarget, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(0.5f);
    
    girlExaminationObjects.spoonMouth.SetActive(true);
    girlExaminationObjects.feverMouthSad.SetActive(false);
    
    currentInstrument.SwitchToPatientLayer();
    
    girlExaminationObjects.medicineBottle.GetComponent<SpriteRenderer>().sortingLayerName = "DoctorTray";
    girlExaminationObjects.medicineShadow.GetComponent<SpriteRenderer>().sortingLayerName = "DoctorTray";
    
    girlExaminationObjects.medicineSpoon.GetOrAddComponent<PositionTweenable>().TweenPosition(girlExaminationObjects.spoonTarget, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(0.5f);

    AudioLib.instance.PlayPatientVO(instance.currentExaminationStep.patientVOListOnInstrumentUse);
    
    iTween.ScaleTo(girlExaminationObjects.medicineSpoonLiquid, iTween.Hash("scale", Vector3.zero, "time", 1f, "easetype", iTween.EaseType.linear));
    
    yield return new WaitForSeconds(2f);
    
    iTween.FadeTo(girlExaminationObjects.feverIrritatedEyes, iTween.Hash("alpha", 0.01f, "time", 1f));

    GameObject feverForeheadDiscolorationContainer = GameObject.Find("Fever_OL_PNG__0001_OP_FEVER_OL.png (Footage)/AESprite");
    if (feverForeheadDiscolorationContainer) {
      iTween.FadeTo(feverForeheadDiscolorationContainer, iTween.Hash("alpha", 0.01f, "time", 1f));
    }

    girlExaminationObjects.medicineSpoon.GetOrAddComponent<PositionTweenable>().TweenPosition(girlExaminationObjects.spoonMiddleTarget, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(0.5f);
    
    currentInstrument.SwitchToTrayLayer();
    
    girlExaminationObjects.spoonMouth.SetActive(false);
    girlExaminationObjects.feverMouthHappy.SetActive(true);
    
    girlExaminationObjects.medicineSpoon.GetOrAddComponent<PositionTweenable>().TweenPosition(theTrayPosition, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(0.6f);
    
    SetEyeMovementOff(GirlExaminationObjects.FaceType.Fever);
    
    SetNextExaminationStep();
  }
  
  IEnumerator UseMedicine() {
    Vector3 medicineStartPosition = girlExaminationObjects.medicineBottle.transform.localPosition;
    Vector3 medicineMiddlePosition = new Vector3(0.62f, 1.81f, 0f);
    Vector3 medicinePourPosition = new Vector3(-0.01f, -0.05f, 0f);
    
    SetEyeMovementOn(GirlExaminationObjects.FaceType.Fever, girlExaminationObjects.medicineSpoon);
    
    iTween.MoveTo(girlExaminationObjects.medicineBottle, iTween.Hash("position", medicineMiddlePosition, "time", 0.5f, "easetype", iTween.EaseType.linear, "islocal", true));
    iTween.FadeTo(girlExaminationObjects.medicineShadow, iTween.Hash("alpha", 0, "time", 0.5f, "easetype", iTween.EaseType.linear));
    
    yield return new WaitForSeconds(0.5f);
    
    iTween.MoveTo(girlExaminationObjects.medicineBottle, iTween.Hash("position", medicinePourPosition, "time", 1f, "easetype", iTween.EaseType.linear, "islocal", true));
    iTween.RotateTo(girlExaminationObjects.medicineBottle, iTween.Hash("z", 125f, "time", 1f, "easetype", iTween.EaseType.linear));
    
    yield return new WaitForSeconds(1f);
    
    AudioLib.instance.PlaySFX(currentExaminationStep.sfxListOnInstrumentUse, false);
    
    iTween.ScaleTo(girlExaminationObjects.medicineSpoonLiquid, iTween.Hash("scale", Vector3.one, "time", 1f, "easetype", iTween.EaseType.linear));
    
    yield return new WaitForSeconds(1f);
    
    iTween.MoveTo(girlExaminationObjects.medicineBottle, iTween.Hash("position", medicineStartPosition, "time", 1f, "easetype", iTween.EaseType.linear, "islocal", true));
    iTween.RotateTo(girlExaminationObjects.medicineBottle, iTween.Hash("z", 0f, "time", 1f, "easetype", iTween.EaseType.linear));
    
    yield return new WaitForSeconds(0.75f);
    
    iTween.FadeTo(girlExaminationObjects.medicineShadow, iTween.Hash("alpha", 1, "time", 0.5f, "easetype", iTween.EaseType.linear));
    
    yield return new WaitForSeconds(0.5f);
    
    girlExaminationObjects.spoonAction.SetTrayPosition();
    girlExaminationObjects.spoonController.examinationController = this;
    girlExaminationObjects.spoonController.Begin();
  }
  
  /// <summary>
  /// Second thermometer run. The mercury only rises to 0.25, compared with 0.65 in the first run,
  /// and the happy mouth is shown instead of the sad one.
  /// </summary>
  public IEnumerator ThermometerAllBetterAnimation(Vector3 theTrayPosition) {
    SetEyeMovementOn(GirlExaminationObjects.FaceType.Fever, girlExaminationObjects.thermometer);
    
    currentInstrument.gameObject.transform.parent = null;
    girlExaminationObjects.thermometer.GetOrAddComponent<PositionTweenable>().TweenPosition(girlExaminationObjects.thermometerMiddleTarget, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(0.5f);
    
    currentInstrument.SwitchToPatientLayer();
    
    girlExaminationObjects.feverMouthHappy.SetActive(false);
    girlExaminationObjects.thermometerMouth.SetActive(true);
    
    girlExaminationObjects.thermometer.GetOrAddComponent<PositionTweenable>().TweenPosition(girlExaminationObjects.thermometerTarget, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(1f);

    Vector3 mercuryLocalPosition = new Vector3(0.25f, 0f, 0f);
    iTween.MoveTo(girlExaminationObjects.thermometerMercury, iTween.Hash("position", mercuryLocalPosition, "islocal", true, "time", 1f, "easetype", "linear"));
    
    yield return new WaitForSeconds(3f);
    
    girlExaminationObjects.thermometer.GetOrAddComponent<PositionTweenable>().TweenPosition(girlExaminationObjects.thermometerMiddleTarget, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(0.5f);
    
    currentInstrument.SwitchToTrayLayer();
    
    girlExaminationObjects.feverMouthHappy.SetActive(true);
    girlExaminationObjects.thermometerMouth.SetActive(false);
    
    girlExaminationObjects.thermometer.GetOrAddComponent<PositionTweenable>().TweenPosition(theTrayPosition, 0.5f, 0f, iTween.EaseType.linear);
    
    yield return new WaitForSeconds(0.6f);
    
    SetEyeMovementOff(GirlExaminationObjects.FaceType.Fever);
    
    SetNextExaminationStep();
  }
  
  IEnumerator UseThermometerAllBetter() {
    girlExaminationObjects.thermometerController.examinationController = this;
    girlExaminationObjects.thermometerAction.SetTrayPosition();
    girlExaminationObjects.thermometerAction.isAllBetterVersion = true;
    girlExaminationObjects.thermometerController.Reset();
    girlExaminationObjects.thermometerController.Begin();
    yield return true;
  }
  
  public void ZoomToStandardPosition() {
    mainCam.gameObject.GetOrAddComponent<SizeTweenable>().TweenSize(camZoomedInSize, 2f, 0f, iTween.EaseType.easeInOutQuad);
    mainCam.gameObject.GetOrAddComponent<PositionTweenable>().TweenXYPosition(camZoomedInPos, 2f, 0f, iTween.EaseType.easeInOutQuad);
  }
  
  // mirror
  IEnumerator UseMirror() {
    girlExaminationObjects.mirrorController.examinationController = this;
    girlExaminationObjects.mirrorAction.MoveToStartPositionAndBegin();
    
    mainCam.gameObject.GetOrAddComponent<SizeTweenable>().TweenSize(2.25f, 2f, 0f, iTween.EaseType.easeInOutQuad);
    yield return new WaitForSeconds(0.2f);
    mainCam.gameObject.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(1f, -0.81f), 2f, 0f, iTween.EaseType.easeInOutQuad);
  }
  
  // dental pick
  
  IEnumerator UseDentalPick() {
    girlExaminationObjects.dentalPickController.examinationController = this;
    girlExaminationObjects.dentalPickController.Begin();
    yield return true;
  }
  
  // toothbrush
  
  IEnumerator UseToothbrush() {
    girlExaminationObjects.toothbrushController.examinationController = this;
    girlExaminationObjects.toothbrushController.Begin();
    yield return true;
  }

  /// <summary>
  /// Stops everything, including the controller's own step coroutines, then plays the needle
  /// sequence from index 1. The step advances 0.1 s after that sequence's full length.
  /// </summary>
  public void SwitchToManualNeedleUsage() {
    StopAllCoroutines();
    StartCoroutine(SwitchToManualNeedleUsageCoroutine());
  }
  IEnumerator SwitchToManualNeedleUsageCoroutine() {
    girlExaminationObjects.needleSequence.PlayFromIndex(1);
    yield return new WaitForSeconds(girlExaminationObjects.needleSequence.lengthOfEntireAnimation + 0.1f);
    
    SetEyeMovementOff(GirlExaminationObjects.FaceType.Donut);
    
    SetNextExaminationStep();
  }

  
  
  // needle
  
  IEnumerator UseNeedle() {
    girlExaminationObjects.needleController.examinationController = this;
    girlExaminationObjects.needleController.Begin();
    yield return true;
  }
  
  // tooth extractor
  
  IEnumerator UseToothExtractor() {
    girlExaminationObjects.toothExtractorController.examinationController = this;
    girlExaminationObjects.toothExtractorController.Begin();
    yield return true;
  }
  
  // ice pack
  
  IEnumerator UseIcePack() {
    girlExaminationObjects.icePackController.examinationController = this;
    girlExaminationObjects.icePackController.Begin();
    yield return true;
  }

  // vacuum
  
  IEnumerator UseVacuum() {
    girlExaminationObjects.vacuum.examinationController = this;
    girlExaminationObjects.vacuum.Begin();
    yield return true;
  }
  
  // shampoo
  
  IEnumerator UseShampoo() {
    girlExaminationObjects.shampooController.examinationController = this;
    girlExaminationObjects.shampooController.tweenSequence = girlExaminationObjects.shampooTweenSequence;
    girlExaminationObjects.shampooController.Begin();
    yield return new WaitForSeconds(2f);
    if (girlExaminationObjects.shampooController.state == ShampooController.State.WaitingForInput) {
      girlExaminationObjects.shampooTweenSequence.Play();
    }
  }
  
  // shower
  
  IEnumerator UseShower() {
    girlExaminationObjects.shower.examinationController = this;
    girlExaminationObjects.shower.tweenSequence = girlExaminationObjects.showerTweenSequence;
    girlExaminationObjects.shower.Begin();
    yield return new WaitForSeconds(2f);
    if (girlExaminationObjects.shower.state == Shower.State.WaitingForInput) {
      girlExaminationObjects.showerTweenSequence.Play();
    }
  }
  
  IEnumerator TongueBoyPopLetters() {
    Debug.Log("TongueBoyPopLetters()");
    yield return null;
    Tongue tongue = Tongue.instance;
    StartCoroutine(tongue.PopLetters());
  }
  
  /// <summary>
  /// The last step is the extro. Repeat VO and continue-after-drag are skipped there.
  /// </summary>
  public bool isInExtroStep() {
    return currentExaminationStepIndex == examinationSteps.Count - 1;
  }
  
  public FaceControl patient;
  public Eye patientEye;
  public GameObject background;
  public GirlExaminationObjects girlExaminationObjects;

  [HeaderAttribute("xray boy")]
  public SpriteRenderer wormMaskedBGLayer;
  public SpriteMask spriteMask;
  public SpriteRenderer xrayPanelCenter;
  public GameObject xRayVision;
  public GameObject skull;
  public GameObject cottonSwabDirtToClean;
  public GameObject xrayExaminatedPart;
  public GameObject hat;
  public GameObject mask;
  public GameObject worm;
  public GameObject wormHeadPivot;
  public GameObject bruise;
  public GameObject headphoneCupL;
  public GameObject headphoneCupR;
  public Grass grass;
  public GameObject xrayPanel;
  public GameObject xrayPanelNoise;
  public GameObject xrayPanelHologram;
  public GameObject xrayPanelFlicker;
  public Animation bigBandageAnimation;
  public RotateInChunks hoseHandle;
  public RotateInChunks hoseHandleDS;
  public GameObject hoseTop;
  public GameObject waterFlowSlowGO;
  public GameObject waterFlowFastGO;
  public GameObject hoseBottomGO;
  public GameObject hoseHandleContainerGO;
  public Transform hatTargetOut;
  public Transform hatTargetIn;
  public EventBasedCollider touchSkull;
  public FaceControl floatingRib;
  public GameObject floatingRibJustTheRib;
  public GameObject balloon;
  public GameObject balloonString;
  public GameObject balloon_DS;
  public GameObject balloonPop;
  public GameObject bandageWrap1;
  public GameObject bandageWrap2;
  public GameObject bandageWrap3;
  public GameObject bandageWrap4;
  public GameObject healed_Bone_Arm;
  public GameObject tromBONE_Bell_Music;
  public GameObject forearm_Base_Healed;
  public GameObject tromBONE_Slide;
  public GameObject tromBONE_Slide_CRACKED;
  public GameObject smallPin;
  public GameObject largePin;
  public TMPro.TextMeshPro word;
  public TMPro.TextMeshPro wordWithBlanks;
  public DoctorTray tray;
  public GameObject InstrumentsContainerGO;
  public bool useTrayScale;
  public Vector3 trayScale;
  public VowelsTray vowelsTray;

  [HeaderAttribute("Scaffolding & Difficulty adjustments")]
  private bool toyAlreadyUsedThisStep;
  private bool waitingForInput;

  [HeaderAttribute("Targets")]
  public Transform FingerModeVowelButtonsTrayTargetIn;
  public Transform trayTargetOut;
  public Transform trayTargetIn;
  public Transform wordTargetOut;
  public Transform wordTargetIn;
  public Transform tweezerTarget;
  public Transform tweezerTargetHalfOut;
  public Transform tweezerTargetOut;
  public Transform scissorsTarget;
  public Transform scissorsTargetOut;
  public Transform wrenchTarget;
  public Transform corkTarget;
  public Transform swabTarget;
  public Transform swabTargetOut;
  public Transform bandageTarget;
  public Transform magnetTarget;
  public Transform forcepsTarget;
  public Transform xrayPanelTargetOut;
  public Transform xrayPanelTargetIn;
  public Transform floatingRibRibCageBottomTarget;
  public GameObject mouthSad;
  public GameObject moutHappy;
  public GameObject headMouthOpenWithoutGermMonster;
  public GameObject headMouthOpenWithGermMonster;
  public Transform tongeDepressorTarget;
  public Transform flashlightTarget;
  public Transform sprayTarget;
  public ParticleSystem sprayParticleSystem;
  public AudioClip sndStretch;
  public AudioClip sndStretchPop;
  public AudioClip sndWrongAnswer;
  public AudioClip sndPunch;
  [HideInInspector]
  public int nbMistakes;
  
  /// <summary>
  /// Removes both animations' listeners before destroying them, so no callback reaches a destroyed
  /// animation.
  /// </summary>
  private void DestroyAEAnim() {
    Debug.Log("DestroyAEAnim(),currentAfterEffectAnimation:" + currentAfterEffectAnimation + ",patientAEAnim:" + patientAEAnim);
    if (currentAfterEffectAnimation) {
      currentAfterEffectAnimation.removeEventListener("animation_complete", new EventHandlerFunction(OnAEAnimationCompleted));
      currentAfterEffectAnimation.removeEventListener("enter_frame", new DataEventHandlerFunction(OnAEAnimationEnterFrame));
      Destroy(currentAfterEffectAnimation.gameObject);
      currentAfterEffectAnimation = null;
    }
    
    if (patientAEAnim != null) {
      patientAEAnim.removeEventListener("animation_complete", new EventHandlerFunction(OnAEAnimationCompleted));
      patientAEAnim.removeEventListener("enter_frame", new DataEventHandlerFunction(OnAEAnimationEnterFrame));
      Destroy(patientAEAnim.gameObject);
      patientAEAnim = null;
    }
  }
  
  private void DestroyPreviousAEAnim() {
    if (previousAfterEffectAnimation != null) {
      previousAfterEffectAnimation.removeEventListener("animation_complete", new EventHandlerFunction(OnAEAnimationCompleted));
      previousAfterEffectAnimation.removeEventListener("enter_frame", new DataEventHandlerFunction(OnAEAnimationEnterFrame));
      Destroy(previousAfterEffectAnimation.gameObject);
      previousAfterEffectAnimation = null;
    }
  }
  
  private void TriggerAssistantVOOnStepStart() {
    if (AudioLib.instance != null && currentExaminationStep != null && currentExaminationStep.assistantVOListOnStepStartLoc != null) {
      AudioLib.instance.PlayAssistantVO(currentExaminationStep.assistantVOListOnStepStartLoc);
    }
  }
    
  // executes currently assigned examinationStep
  public IEnumerator ExecuteExaminationStep() {
    // The completion effect may fire once per step, so the guard is cleared at every step start.
    alreadyTriggeredInstrumentActionCompleteEffectThisStep = false;
    if (currentExaminationStep != null && currentExaminationStep.destroyAEAnim) {
      DestroyAEAnim();
    }
    
    allowStoppingAnimExecution = true;
    currentToolAnimStepIndex = 0;
    userStartedDraggingInstrumentFromTray = false;
    if (currentExaminationStep.type != ExaminationStepType.AfterEffectStep) {
      ToggleGameObjectsForExaminationStep();
    }
    
    Debug.Log("ExecuteExaminationStep(),currentExaminationStepIndex:" + currentExaminationStepIndex + ",currentExaminationStep.type:" + currentExaminationStep.type + ",step name:" + currentExaminationStep.displayName);
    alreadyUsedThisTouch = false;
    playbackStopped = false;
    MoveAndZoomCam();
    AudioLib.instance.PlayPatientVO(currentExaminationStep.patientVOListOnStepStart);
    AudioLib.instance.PlaySFX(currentExaminationStep.sfxListOnStepStart, currentExaminationStep.loopSFXOnStepStart);
    // The start delay is raised to at least 0.5 s and written back to the step, so the step keeps
    // that value if it runs again.
    currentExaminationStep.assistantVOOnStepStartDelay = Mathf.Max(currentExaminationStep.assistantVOOnStepStartDelay, 0.5f);
    Invoke("TriggerAssistantVOOnStepStart", currentExaminationStep.assistantVOOnStepStartDelay);

    // AE
    if (currentExaminationStep.type == ExaminationStepType.AfterEffectStep) {
      ToggleGameObjectsForExaminationStep();
      if (currentExaminationStep.afterEffectAnimation || currentExaminationStep.afterEffectAnimationPath != string.Empty) {
        
        if (currentExaminationStep.afterEffectAnimationPath != string.Empty) {
          // Outside the extro, and always for the girl, the animation is loaded from Resources for
          // each step. The animation that was showing is kept as the previous one until the new
          // one exists, then destroyed.
          if (!isInExtroStep() || patientType == PatientType.OutsideProblemsGirl) {
            if (previousAfterEffectAnimation == null) {
              previousAfterEffectAnimation = currentAfterEffectAnimation;
            }
            UnityEngine.Object animation = Resources.Load(currentExaminationStep.afterEffectAnimationPath);
            GameObject animationObject = Instantiate(animation) as GameObject;
            currentExaminationStep.afterEffectAnimation = animationObject.GetComponent(typeof(AfterEffectAnimation)) as AfterEffectAnimation;
            // Waits one frame so the new animation has initialised before it is used.
            yield return 0;
          }
          
          DestroyPreviousAEAnim();
        }
        
        // Only the last step adds VO length. Other steps leave this at the current time, so the
        // waiting-room delay falls back to its 2 s minimum.
        timeAtWhichExtroVOIsCompleted = Time.time;
        float voDuration = 0f;
        if (currentExaminationStepIndex == examinationSteps.Count - 1) {
          if (patientType == PatientType.TongueBoy) {
            voDuration = ExaminationVOController.instance.PlayExtroVO();
          } else {
            AudioLib.instance.PlaySFXExaminationCompleted();
            voDuration = AudioLib.instance.PlayVOAllBetter(2f);
          }
        }
        timeAtWhichExtroVOIsCompleted += voDuration;
        
        if (currentExaminationStep.afterEffectAnimation != null) {
          currentAfterEffectAnimation = currentExaminationStep.afterEffectAnimation;
        }
        
        if (currentExaminationStep != null && currentExaminationStep.afterEffectAnimation != null) {
          currentExaminationStep.afterEffectAnimation.gameObject.SetActive(true);
        }

        if (currentAfterEffectAnimation != null) {
          currentAfterEffectAnimation.Loop = false;
        }

        // An AE step advances either on animation_complete or, when startNextStepXFramesEarlier is
        // set, on enter_frame at endFrame minus that value. Example: endFrame 120 with 10 advances
        // at frame 110.
        if (currentExaminationStep.startNextStepXFramesEarlier == 0) {
          currentAfterEffectAnimation.addEventListener("animation_complete", OnAEAnimationCompleted);
        } else {
          currentAfterEffectAnimation.addEventListener("enter_frame", OnAEAnimationEnterFrame);
        }

        currentAfterEffectAnimation.PlayRange(currentExaminationStep.startFrame, currentExaminationStep.endFrame);
        
        // The magazine pages are placed per examination index before the range plays. Indexes
        // without a case keep the base value 557.3, or -1550.31 for the front.
        if (patientType == PatientType.TongueBoy) {
          magazineBackTransform.localPosition = 
            new Vector3(
                magazineBackTransform.localPosition.x,
                557.3f,
                magazineBackTransform.localPosition.z);
          if (GameSettings.examinationIndex == 2) {
            magazineBackTransform.localPosition = 
              new Vector3(
                  magazineBackTransform.localPosition.x,
                  492.52f,
                  magazineBackTransform.localPosition.z);
            magazineBackDarkTransform.localPosition = 
              new Vector3(
                  magazineBackDarkTransform.localPosition.x,
                  463.37f,
                  magazineBackDarkTransform.localPosition.z);
          }
          if (GameSettings.examinationIndex == 3) {
            magazineBackTransform.localPosition = 
              new Vector3(
                  magazineBackTransform.localPosition.x,
                  537.86f,
                  magazineBackTransform.localPosition.z);
            magazineBackDarkTransform.localPosition = 
              new Vector3(
                  magazineBackDarkTransform.localPosition.x,
                  508.8f,
                  magazineBackDarkTransform.localPosition.z);
          }
          if (GameSettings.examinationIndex == 4) {
            magazineBackTransform.localPosition = 
              new Vector3(
                  magazineBackTransform.localPosition.x,
                  512.98f,
                  magazineBackTransform.localPosition.z);
            magazineBackDarkTransform.localPosition = 
              new Vector3(
                  magazineBackDarkTransform.localPosition.x,
                  485.9f,
                  magazineBackDarkTransform.localPosition.z);
          }
          if (GameSettings.examinationIndex == 7) {
            magazineBackTransform.localPosition = 
              new Vector3(
                  magazineBackTransform.localPosition.x,
                  509.14f,
                  magazineBackTransform.localPosition.z);
            magazineBackDarkTransform.localPosition = 
              new Vector3(
                  magazineBackDarkTransform.localPosition.x,
                  481.2f,
                  magazineBackDarkTransform.localPosition.z);
          }
          
          if (magazineFrontTransform) {
            if (GameSettings.examinationIndex == 0) {
              magazineFrontTransform.localPosition = 
                new Vector3(
                    magazineFrontTransform.localPosition.x,
                    -1595.83f,
                    magazineFrontTransform.localPosition.z);
            } else if (GameSettings.examinationIndex == 2) {
              magazineFrontTransform.localPosition = 
                new Vector3(
                    magazineFrontTransform.localPosition.x,
                    -1537.78f,
                    magazineFrontTransform.localPosition.z);
            } else if (GameSettings.examinationIndex == 1 || GameSettings.examinationIndex == 3) {
              magazineFrontTransform.localPosition = 
                new Vector3(
                    magazineFrontTransform.localPosition.x,
                    -1586f,
                    magazineFrontTransform.localPosition.z);
            } else if (GameSettings.examinationIndex == 5) {
              magazineFrontTransform.localPosition = 
                new Vector3(
                    magazineFrontTransform.localPosition.x,
                    -1470.78f,
                    magazineFrontTransform.localPosition.z);
            } else if (GameSettings.examinationIndex == 6) {
              magazineFrontTransform.localPosition = 
                new Vector3(
                    magazineFrontTransform.localPosition.x,
                    -1516.06f,
                    magazineFrontTransform.localPosition.z);
            } else {
              magazineFrontTransform.localPosition = 
                new Vector3(
                    magazineFrontTransform.localPosition.x,
                    -1550.31f,
                    magazineFrontTransform.localPosition.z);
            }
          }
        
          if (GameSettings.examinationIndex == 5) {
            Debug.Log("in here");
            magazineBackPages.transform.localPosition = 
              new Vector3(
                  magazineBackPages.transform.localPosition.x,
                  -874.73f,
                  magazineBackPages.transform.localPosition.z);
          }
        }

      } else {
        Debug.Log("no patientAEAnim set up, skipping");
        OnAEAnimationCompleted();
      }
      // Gameplay
    } else if (currentExaminationStep.type == ExaminationStepType.GameplayInteraction) {
      AudioLib.instance.PlayVOInstructions();
      
      if (patientType == PatientType.TongueBoy) {
        magBoyFaceControl.enabled = true;
      }
      
      word.transform.position = wordTargetOut.position;
      
      if (currentExaminationStep.instrument != null && currentExaminationStep.instrument.instrumentType != InstrumentType.None) {
        // Instruments that aren't cleared at step end remain in the scene when the tray switches
        // instruments.
        if (!currentExaminationStep.clearInstrumentOnStepEnd) {
          currentExaminationStep.instrument.stayInSceneWhenSwitchingInstruments = true;
        } else {
          currentExaminationStep.instrument.stayInSceneWhenSwitchingInstruments = false;
        }
      }
      
      if (patientType == PatientType.TongueBoy) {
        StartCoroutine(TongueBoyPopLetters());
      }

      actionForThisStep = null;
      string actionForThisStepName = string.Empty;
      switch (currentExaminationStep.instrumentType) {
        case InstrumentType.None:
          actionForThisStep = null;
          actionForThisStepName = string.Empty;
          if (displayName == "examinationGirlHairProblem") {
            if (currentExaminationStep.displayName == "vacuum") {
              actionForThisStep = UseVacuum;
              actionForThisStepName = "UseVacuum";
            } else if (currentExaminationStep.displayName == "shower") {
              actionForThisStep = UseShower;
              actionForThisStepName = "UseShower";
            }
          }
          break;
        case InstrumentType.Tweezer:
          actionForThisStep = FillPinch;
          actionForThisStepName = "FillPinch";
          break;
        case InstrumentType.Scissors:
          actionForThisStep = UseScissors;
          actionForThisStepName = "UseScissors";
          break;
        case InstrumentType.CottonSwab:
          actionForThisStep = UseCottonSwab;
          actionForThisStepName = "UseCottonSwab";
          break;
        case InstrumentType.BoneBandage:
          actionForThisStep = FillCover;
          actionForThisStepName = "FillCover";
          break;
        case InstrumentType.Scalpel:
          actionForThisStep = FillScalpel;
          actionForThisStepName = "FillScalpel";
          break;
        case InstrumentType.TongueDepressor:
          actionForThisStep = Check;
          actionForThisStepName = "Check";
          break;
        case InstrumentType.Flashlight:
          actionForThisStep = UseFlashlight;
          actionForThisStepName = "UseFlashlight";
          break;
        case InstrumentType.Spray:
          actionForThisStep = Spray;
          actionForThisStepName = "Spray";
          break;
        case InstrumentType.Wrench:
          actionForThisStep = SpinWrench;
          actionForThisStepName = "SpinWrench";
          break;
        case InstrumentType.Magnet:
          actionForThisStep = UseMagnet;
          actionForThisStepName = "UseMagnet";
          break;
        case InstrumentType.Cork:
          actionForThisStep = PlugWithCork;
          actionForThisStepName = "PlugWithCork";
          break;
        case InstrumentType.Syringe:
          actionForThisStep = UseSyringe;
          actionForThisStepName = "UseSyringe";
          break;
        case InstrumentType.Forceps:
          actionForThisStep = UseForceps;
          actionForThisStepName = "UseForceps";
          forceps = (Forceps)currentInstrument;
          AttachClampToBrokenBone();
          break;
        case InstrumentType.BigBandage:
          actionForThisStep = UseBigBandage;
          actionForThisStepName = "UseBigBandage";
          break;
        case InstrumentType.Clamp:
          actionForThisStep = UseClamp;
          actionForThisStepName = "UseClamp";
          clamp = currentInstrument;
          break;
        case InstrumentType.Hammer:
          actionForThisStep = UseHammer;
          actionForThisStepName = "UseHammer";
          break;
        case InstrumentType.Pins:
          actionForThisStep = UsePins;
          actionForThisStepName = "UsePins";
          break;
        case InstrumentType.TongueBoy:
          actionForThisStep = UseTongueEmpty;
          actionForThisStepName = "UseTongueEmpty";
          break;
        case InstrumentType.BloodPressureCuff:
          actionForThisStep = CheckBloodPressure;
          actionForThisStepName = "CheckBloodPressure";
          break;
        case InstrumentType.Thermometer:
          // The first thermometer step runs the fever reading, and any later one runs the
          // all-better version.
          if (hasUsedThermometer) {
            actionForThisStep = UseThermometerAllBetter;
            actionForThisStepName = "UseThermometerAllBetter";
          } else {
            hasUsedThermometer = true;
            actionForThisStep = UseThermometer;
            actionForThisStepName = "UseThermometer";
          }
          break;
        case InstrumentType.Sponge:
          actionForThisStep = UseSponge;
          actionForThisStepName = "UseSponge";
          break;
        case InstrumentType.Medicine:
          actionForThisStep = UseMedicine;
          actionForThisStepName = "UseMedicine";
          break;
        case InstrumentType.Mirror:
          actionForThisStep = UseMirror;
          actionForThisStepName = "UseMirror";
          break;
        case InstrumentType.DentalPick:
          actionForThisStep = UseDentalPick;
          actionForThisStepName = "UseDentalPick";
          break;
        case InstrumentType.Toothbrush:
          actionForThisStep = UseToothbrush;
          actionForThisStepName = "UseToothbrush";
          break;
        case InstrumentType.Needle:
          actionForThisStep = UseNeedle;
          actionForThisStepName = "UseNeedle";
          break;
        case InstrumentType.ToothExtractor:
          actionForThisStep = UseToothExtractor;
          actionForThisStepName = "UseToothExtractor";
          break;
        case InstrumentType.IcePack:
          actionForThisStep = UseIcePack;
          actionForThisStepName = "UseIcePack";
          break;
        case InstrumentType.Shampoo:
          actionForThisStep = UseShampoo;
          actionForThisStepName = "UseShampoo";
          break;
      }
      // The action captures this index, and CancelledCurrentAction compares against it.
      examinationStepIndexWhenStartingAction = currentExaminationStepIndex;
      subStepIndex = 0;

      patient.eyesTarget = tray.gameObject.transform;
      
      patient.eyesTargetOffset = Vector3.zero;
      if (patientType == PatientType.Normal) {
        patient.eyesTargetOffset = new Vector3(10f, 0, 0);
      }
      
      chosenDifficultyLevel = currentExaminationStep.currentDifficultyIndex;
      if (currentInstrument != null) {
        currentInstrument.alreadySpawnedInteractionParticles = false;
      }
      
      // Steps flagged to reuse the previous word keep chosenWordIndex from the step before. That
      // index must exist in this level too.
      if (!currentExaminationStep.difficultyLevels[chosenDifficultyLevel].useSameWordIndexAsInPreviousStep) {
        chosenWordIndex = Random.Range(0, currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words.Count);
      }
      Debug.Log("chosenWordIndex:" + chosenWordIndex);
      List<WaitingAction> waitingActionList = new List<WaitingAction>();

      InstrumentType instrumentType = currentExaminationStep.instrumentType;

      string actionName = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWord;

      List<ToyLetter> wordToyLetters = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWordToyNrs;

      // Every vowel except the last gets a placeholder step that only waits for the next letter.
      // The last vowel carries the instrument action. For "tooth" the toy list is [O, O], so
      // amountOfToys is 1: one WaitForMultiVowelInput step, then the instrument step. A word with
      // a single vowel yields 0 and skips straight to the instrument step. A word with no vowels
      // gives -1, so every gameplay word needs at least one vowel.
      int amountOfToys = wordToyLetters.Count - 1;
      Debug.Log("amount of toys before getting to actual action input waiting: " + amountOfToys);
      if (amountOfToys > 0) {
        for (int i = 0; i < amountOfToys; i++) {
          Debug.Log("adding sub step toy:" + currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWordToyNrs[0 + i]);
          // ToyLetter values are shifted by one to match rod numbers, which start at 1.
          // HandleRodsDetected counts rods 1 to 5 as a, e, i, o, u, so ToyLetter.A must stay the
          // first enum value.
          int toyNum = (int)currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWordToyNrs[0 + i] + 1;
          waitingActionList.Add(new WaitingAction(toyNum, WaitForMultiVowelInput, WaitForMultiVowelInput(), "WaitForMultiVowelInput"));
        }
      }
      // This is a copy, so removing letters during tongue play never alters the word's own
      // targetWordToyNrs.
      unusedToysLetters = new List<ToyLetter>(wordToyLetters);
      int targetToyNr = (int)currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWordToyNrs[amountOfToys] + 1;
      // The instrument action's enumerator is created here, before any letter is placed.
      // PreWaitingAction later hands it out as currentInstrumentActionAsIEnumerator.
      waitingActionList.Add(new WaitingAction(targetToyNr, actionForThisStep, actionForThisStep(), actionForThisStepName));
      StartCoroutine(WaitFor(waitingActionList, actionName, instrumentType));
    } else if (currentExaminationStep.type == ExaminationStepType.ZoomInAtExaminationStart) {
      
      // The zoom-in step freezes the face animation on a chosen frame, puts tray and word off
      // screen, and calls ZoomIn after timeBeforeZoomIn. ZoomIn then advances the step.
      if (currentExaminationStep.blankFaceAnimation != null) {
        currentExaminationStep.blankFaceAnimation.GoToAndStop(currentExaminationStep.blankFaceFrame);
      }
      
      Debug.Log("currentExaminationStep.type is ExaminationStepType.ZoomInAtExaminationStart");
      if (currentExaminationStep.afterEffectAnimation) {
        currentAfterEffectAnimation.removeEventListener("animation_complete", new EventHandlerFunction(OnAEAnimationCompleted));
        Debug.Log("playing AE range: currentExaminationStep.startFrame:" + currentExaminationStep.startFrame + ",currentExaminationStep.endFrame:" + currentExaminationStep.endFrame);
        currentAfterEffectAnimation.Loop = currentExaminationStep.afterEffectAnimationLoop;
        currentAfterEffectAnimation.PlayRange(currentExaminationStep.startFrame, currentExaminationStep.endFrame);
      }
      
      if (patientType == PatientType.Normal) {
        patient.eyesTarget = worm.transform;
        patient.eyesTargetOffset = new Vector3(-0.52f, -1.2f, 0f);
      } else {
        patient.gameObject.SetActive(true);
      }
      
      patient.SetFace(FaceControl.Face.Sad, true);
      
      tray.transform.position = trayTargetOut.position;
      tray.closeVowelsTray();
      word.transform.position = wordTargetOut.position;
      
      Invoke("ZoomIn", timeBeforeZoomIn);
    } else if (currentExaminationStep.type == ExaminationStepType.CamMoveOrZoom) {
      SetNextExaminationStep();
    }
  }
  
  [HideInInspector]
  public bool alreadyTriggeredInstrumentActionCompleteEffectThisStep = false;
  /// <summary>
  /// The completion effect and sound play at most once per step, whichever overload is called
  /// first.
  /// </summary>
  public void OnInstrumentActionComplete(Vector3 targetPosition) {
    if (alreadyTriggeredInstrumentActionCompleteEffectThisStep) {
      return;
    } else {
      alreadyTriggeredInstrumentActionCompleteEffectThisStep = true;
    }
    PlayInstrumentActionCompleteEffect(targetPosition);
  }

  public void OnInstrumentActionComplete(Transform targetTransform) {
    if (alreadyTriggeredInstrumentActionCompleteEffectThisStep) {
      return;
    } else {
      alreadyTriggeredInstrumentActionCompleteEffectThisStep = true;
    }
    Vector3 targetPosition = targetTransform.position;
    PlayInstrumentActionCompleteEffect(targetPosition);
  }

  public void OnInstrumentActionComplete() {
    if (alreadyTriggeredInstrumentActionCompleteEffectThisStep) {
      return;
    } else {
      alreadyTriggeredInstrumentActionCompleteEffectThisStep = true;
    }
    Vector3 targetPosition = Camera.main.transform.position;
    PlayInstrumentActionCompleteEffect(targetPosition);
  }
  
  /// <summary>
  /// Counts steps from the current one to the end, including the current step.
  /// </summary>
  int amountOfStepsLeftToExtro {
    get {
      return examinationSteps.Count - currentExaminationStepIndex;
    }
  }
  
  /// <summary>
  /// Tongue play always uses the same success sound. Other modes pick one by gameplayStepIndex, so
  /// sounds progress across the gameplay steps.
  /// </summary>
  private void PlayInstrumentActionCompleteEffect(Vector3 targetPosition) {
    SpawnInstrumentActionCompleteEffectParticle(targetPosition);
    if (currentExaminationStep != null) {
      if (patientType != PatientType.TongueBoy) {
        AudioLib.instance.PlaySFXToolUsageCompleted(currentExaminationStep.gameplayStepIndex);
      } else {
        AudioLib.instance.PlaySFXCorrectSpellMagBoy(4);
      }
    }
  }
  
  private GameObject SpawnInstrumentActionCompleteEffectParticle(Vector3 targetPosition) {
    GameObject effect = GameObject.Instantiate(DoctorGameEngine.instance.FxParticleInstrumentActionComple[UnityEngine.Random.Range(0, DoctorGameEngine.instance.FxParticleInstrumentActionComple.Length)]);
    // z -10 puts the particle in front of the scene sprites.
    effect.transform.position = new Vector3(targetPosition.x, targetPosition.y, -10);
    effect.SetActive(true);
    
    ParticleSystem ps = effect.GetComponent<ParticleSystem>();
    // Looping effects would otherwise never end, so they get auto stop and self destruct
    // components.
    if (ps != null && ps.loop == true) {
      ps.gameObject.AddComponent<CFX_AutoStopLoopedEffect>();
      ps.gameObject.AddComponent<CFX_AutoDestructShuriken>();
    }
    return effect;
  }

  /// <summary>
  /// Placeholder sub-step for every vowel but the last. It advances subStepIndex and re-blanks the
  /// word from that position. Tongue play uses the letters not yet found, and a repeated letter
  /// there doesn't advance.
  /// </summary>
  IEnumerator WaitForMultiVowelInput() {
    Debug.Log("WaitForMultiVowelInput(),wasLetterAlreadyUsedThisExaminationStep:" + wasLetterAlreadyUsedThisExaminationStep);
    wordWithBlanks.text = string.Empty;
    
    if (currentExaminationStep != null && currentExaminationStep.type == ExaminationStepType.GameplayInteraction) {
      List<ToyLetter> toyLetters = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWordToyNrs;
      string targetWord = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWord;
      if (!wasLetterAlreadyUsedThisExaminationStep || patientType != PatientType.TongueBoy) {
        subStepIndex++;
      }
      
      List<ToyLetter> targetVowelList = toyLetters;
      if (patientType == PatientType.TongueBoy) {
        targetVowelList = unusedToysLetters;
      }
      SetLabelText(AddBlanks(targetWord, targetVowelList, true, subStepIndex));
      Debug.Log("WaitForMultiVowelInput():word.text:" + word.text);
    }
    yield return null;
  }
  
  private void MoveAndZoomCam() {
    StartCoroutine(MoveAndZoomCamCoroutine());
  }
  
  IEnumerator MoveAndZoomCamCoroutine() {
    // A tween time of -1 means the step leaves that camera property unchanged. The wait covers the
    // longer of the two tweens plus 0.1 s.
    if (currentExaminationStep.camSizeTweenTime != -1f) {
      mainCam.gameObject.GetOrAddComponent<SizeTweenable>().TweenSize(currentExaminationStep.camSize, currentExaminationStep.camSizeTweenTime, 0f, iTween.EaseType.easeOutQuad);
      if (camAEAnims) {
        camAEAnims.gameObject.GetOrAddComponent<SizeTweenable>().TweenSize(currentExaminationStep.camSize, currentExaminationStep.camSizeTweenTime, 0f, iTween.EaseType.easeOutQuad);
      }
    }
    if (currentExaminationStep.camPosTweenTime != -1f) {
      mainCam.gameObject.GetOrAddComponent<PositionTweenable>().TweenXYPosition(currentExaminationStep.camPos, currentExaminationStep.camPosTweenTime, 0f, iTween.EaseType.easeOutQuad);
    }
    if (currentExaminationStep.camSizeTweenTime != -1f || currentExaminationStep.camPosTweenTime != -1f) {
      yield return new WaitForSeconds(Mathf.Max(currentExaminationStep.camSizeTweenTime, currentExaminationStep.camPosTweenTime) + 0.1f);
    } else {
      yield return null;
    }
  }
 
  public float camZoomedInSize = 4.56f;
  public Vector2 camZoomedOutPos = Vector2.zero;
  public Vector2 camZoomedInPos = new Vector2(1.3f, 2.2f);
  
  public float xrayPanelScale = 1f;
  public float xrayPanelCenterAlpha = 1f;
  
  public float zoomInTime = 2f;
  public float zoomOutTime = 2f;
  public float timeBeforeZoomIn = 1f;
  public float timeBeforeZoomOut = 2f;
  
  void ZoomIn() {
    CancelInvoke("ZoomIn");
    StartCoroutine(ZoomInCoroutine());
  }
  
  /// <summary>
  /// Normal patient: the x-ray panel slides in, the camera zooms, a short noise, hologram and
  /// flicker scan plays, then the overlay fades in. Other patients only zoom and move the camera.
  /// The trombone examination records both slide positions here for UseClamp to restore, and starts
  /// the arm loop.
  /// </summary>
  public IEnumerator ZoomInCoroutine() {
    Debug.Log("ZoomInCoroutine()");
    if (patientType == PatientType.Normal) {
      GameObject lastDrop = GameObject.Find("dROP (Footage)");
      if (lastDrop) {
        lastDrop.SetActive(false);
      }
      
      xrayPanel.SetActive(true);
      xrayPanel.transform.localPosition = xrayPanelTargetOut.transform.localPosition;
      
      xrayPanel.GetOrAddComponent<PositionTweenable>().TweenXYPosition(xrayPanelTargetIn, 0.7f, 0f, iTween.EaseType.easeOutQuad);
      
      yield return new WaitForSeconds(0.45f);
      mainCam.gameObject.GetOrAddComponent<SizeTweenable>().TweenSize(camZoomedInSize, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
      if (camAEAnims) {
        camAEAnims.gameObject.GetOrAddComponent<SizeTweenable>().TweenSize(camZoomedInSize, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
      }
      mainCam.gameObject.GetOrAddComponent<PositionTweenable>().TweenXYPosition(camZoomedInPos, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
      
      if (patientType == PatientType.Normal && xrayPanelCenterAlpha < 1f) {
        xrayPanelCenter.gameObject.GetOrAddComponent<AlphaTweenable>().TweenAlpha(1f, zoomInTime * 4f, 0f, iTween.EaseType.easeOutQuad);
      }


      // x-ray scan with noise, hologram and flicker effects
      if (patientType == PatientType.Normal) {
        AudioLib.instance.PlaySFXScanStart();
        yield return new WaitForSeconds(0.25f);
        AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, AudioLib.instance.sfxScanLoop);
        xrayExaminatedPart.SetActive(true);
        xrayPanelNoise.SetActive(true);
        // The hologram layer is skipped on devices reporting 1000 MB of memory or less.
        if (SystemInfo.systemMemorySize > 1000) {
          xrayPanelHologram.SetActive(true);
        }
        xrayPanelFlicker.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        xrayPanelHologram.SetActive(false);
        xrayPanelFlicker.SetActive(false);
        yield return new WaitForSeconds(0.125f);
        xrayPanelNoise.SetActive(true);
        if (SystemInfo.systemMemorySize > 1000) {
          xrayPanelHologram.SetActive(true);
        }
        xrayPanelFlicker.SetActive(true);
        AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, AudioLib.instance.sfxScanStop);
        yield return new WaitForSeconds(0.125f);
        xrayPanelNoise.SetActive(true);
        if (SystemInfo.systemMemorySize > 1000) {
          xrayPanelHologram.SetActive(true);
        }
        xrayPanelFlicker.SetActive(false);
      }

      
      if (patientType == PatientType.Normal && useXrayVisionBodyOverlay) {
        xRayVision.SetActive(true);
        xRayVision.GetOrAddComponent<AlphaTweenable>().TweenAlpha(0.92f, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
      }
      
      if (patientType == PatientType.Normal) {
        xrayPanelHologram.SetActive(false);
        xrayPanelFlicker.SetActive(false);
        xrayPanelNoise.SetActive(false);
        
        if (waterFlowSlowGO) {
          waterFlowSlowGO.SetActive(false);
          waterFlowFastGO.SetActive(true);
        }
      }
    } else {
      mainCam.gameObject.GetOrAddComponent<SizeTweenable>().TweenSize(camZoomedInSize, zoomInTime, 0f, iTween.EaseType.easeInOutQuad);
      yield return new WaitForSeconds(0.2f);
      mainCam.gameObject.GetOrAddComponent<PositionTweenable>().TweenXYPosition(camZoomedInPos, zoomInTime, 0f, iTween.EaseType.easeInOutQuad);
    }
    
    if (patientType == PatientType.Normal) {
      xrayExaminatedPart.GetOrAddComponent<AlphaTweenable>().TweenAlpha(1f, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
      mask.GetOrAddComponent<AlphaTweenable>().TweenAlpha(1f, zoomInTime * 0.5f, zoomInTime * 0.5f, iTween.EaseType.easeOutQuad);
    }
    
    yield return new WaitForSeconds(0f);
    
    if (patientType == PatientType.Normal && GameSettings.examinationIndex == 3) {
      tromBONE_SlideOrgPos = new Vector2(tromBONE_Slide.transform.localPosition.x, tromBONE_Slide.transform.localPosition.y);
      healed_Bone_ArmOrgPos = new Vector2(healed_Bone_Arm.transform.localPosition.x, healed_Bone_Arm.transform.localPosition.y);
      StartCoroutine("AnimateTromboneArm");
    }
    SetNextExaminationStep();
  }
    
  public void ZoomOut() {
    Debug.Log("ZoomOut()");
    CancelInvoke("ZoomOut");
    StartCoroutine(ZoomOutCoroutine());
  }
  
  /// <summary>
  /// Ends a gameplay step with a zoom out. It preloads the next step's AE animation, hides the
  /// tray, overlay and used items, runs a short closing scan for the normal patient, then advances.
  /// NextExaminationStep is read without a bounds check, so a step ending with ZoomOut must not be
  /// the last.
  /// </summary>
  IEnumerator ZoomOutCoroutine() {
    AudioLib.instance.PlaySFXCorrectSpellMagBoy(4);
    if (currentExaminationStep.type == ExaminationStepType.GameplayInteraction) {
      MoveTrayOut(1f);
      StartCoroutine(MoveOutWord());
      yield return new WaitForSeconds(1.5f - 0.4f);
    }

    if (NextExaminationStep != null && NextExaminationStep.afterEffectAnimationPath != string.Empty) {
      UnityEngine.Object animation = Resources.Load(NextExaminationStep.afterEffectAnimationPath);
      GameObject animationObject = Instantiate(animation) as GameObject;
      NextExaminationStep.afterEffectAnimation = animationObject.GetComponent(typeof(AfterEffectAnimation)) as AfterEffectAnimation;
      if (NextExaminationStep.afterEffectAnimation != null) {
        previousAfterEffectAnimation = currentAfterEffectAnimation;
        DestroyPreviousAEAnim();
        currentAfterEffectAnimation = NextExaminationStep.afterEffectAnimation;
      }
      
      // The listener mode follows the finishing step's startNextStepXFramesEarlier, but it is
      // attached to the next step's animation.
      if (currentExaminationStep.startNextStepXFramesEarlier == 0) {
        currentAfterEffectAnimation.addEventListener("animation_complete", OnAEAnimationCompleted);
      } else {
        currentAfterEffectAnimation.addEventListener("enter_frame", OnAEAnimationEnterFrame);
      }
    }
    
    if (patientType == PatientType.Normal) {
      word.gameObject.SetActive(false);
      if (clamp != null) {
        clamp.gameObject.SetActive(false);
      }
      currentAfterEffectAnimation.gameObject.SetActive(true);
      currentAfterEffectAnimation.GoToAndStop(NextExaminationStep.startFrame);
      
      mask.GetOrAddComponent<AlphaTweenable>().TweenAlpha(0f, zoomOutTime * 0.5f, zoomOutTime * 0.5f, iTween.EaseType.easeOutQuad);
      tray.gameObject.SetActive(false);
      
      if (useXrayVisionBodyOverlay) {
        xRayVision.GetOrAddComponent<AlphaTweenable>().TweenAlpha(0f, zoomOutTime, 0f, iTween.EaseType.easeOutQuad);
        yield return new WaitForSeconds(zoomOutTime + 0.1f);
        xRayVision.SetActive(false);
      }
    }
    
    tray.closeVowelsTray();
    yield return new WaitForSeconds(0.25f);
    background.transform.localPosition = Vector2.zero;
    patient.SetFace(FaceControl.Face.Neutral);
    // The camera size returns over two thirds of zoomOutTime, while position and the AE camera
    // take half. Example with 2 s: size 1.33 s, the rest 1 s.
    mainCam.gameObject.GetOrAddComponent<SizeTweenable>().TweenSize(origCamSize, zoomOutTime / 1.5f, 0f, iTween.EaseType.easeOutQuad);
    if (camAEAnims) {
      camAEAnims.gameObject.GetOrAddComponent<SizeTweenable>().TweenSize(origCamSize, zoomOutTime / 2f, 0f, iTween.EaseType.easeOutQuad);
    }
    mainCam.gameObject.GetOrAddComponent<PositionTweenable>().TweenXYPosition(Vector2.zero, zoomOutTime / 2f, 0f, iTween.EaseType.easeOutQuad);
   
    if (patientType == PatientType.Normal) {
      if (displayName == "xrayBoyTrombone") {
        xrayExaminatedPart.SetActive(false);
        smallPin.gameObject.SetActive(false);
        largePin.gameObject.SetActive(false);
      }

      if (xrayPanelCenterAlpha < 1f) {
        xrayPanelCenter.gameObject.GetOrAddComponent<AlphaTweenable>().TweenAlpha(0.75f, zoomInTime * 4f, 0f, iTween.EaseType.easeOutQuad);
      }
      if (headphoneCupL) {
        iTween.Stop(headphoneCupL);
        iTween.Stop(headphoneCupR);
        headphoneCupL.SetActive(false);
        headphoneCupR.SetActive(false);
      }

      AudioLib.instance.PlaySFXScanStart();
      yield return new WaitForSeconds(0.25f);
      if (displayName != "xrayBoyTrombone") {
        xrayExaminatedPart.SetActive(true);
      }
      xrayPanelNoise.SetActive(true);
      if (SystemInfo.systemMemorySize > 1000) {
        xrayPanelHologram.SetActive(true);
      }
      xrayPanelFlicker.SetActive(true);
      yield return new WaitForSeconds(0.5f);
      xrayPanelHologram.SetActive(false);
      xrayPanelFlicker.SetActive(false);      
      AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, AudioLib.instance.sfxScanStop);

      if (displayName == "xrayBoyTrombone") {
        healed_Bone_Arm.SetActive(false);
        currentExaminationStep.instrument.Clear();

        smallPin.gameObject.SetActive(false);
        largePin.gameObject.SetActive(false);
      }
      xrayExaminatedPart.SetActive(false);

      if (bandageWrap1) {
        bandageWrap1.SetActive(false);
        bandageWrap2.SetActive(false);
        bandageWrap3.SetActive(false);
        bandageWrap4.SetActive(false);
      }
      
      // getting rid of items
      if (tray.GetInstrumentByType(InstrumentType.BoneBandage)) {
        tray.GetInstrumentByType(InstrumentType.BoneBandage).gameObject.SetActive(false);
      }
      if (tray.GetInstrumentByType(InstrumentType.Cork)) {
        tray.GetInstrumentByType(InstrumentType.Cork).gameObject.SetActive(false);
      }
      if (floatingRib) {
        floatingRib.gameObject.SetActive(false);
      }
      xrayPanel.GetOrAddComponent<PositionTweenable>().TweenXYPosition(xrayPanelTargetOut, 0.55f, 0f, iTween.EaseType.easeOutQuad);
    }
    patient.SetFace(FaceControl.Face.Smile);
    
    SetNextExaminationStep();
  }
  
  /// <summary>
  /// Compares against the letter indexes 0 to 4 recorded this step. usedLetters must be non-null,
  /// which HandleRodsDetected and SetNextExaminationStep ensure.
  /// </summary>
  bool IsLetterAlreadyUsed(int usedLetterIndex) {
    bool result = false;
    for (int i = 0; i < usedLetters.Count; i++) {
      if (usedLetters[i] == usedLetterIndex) {
        result = true;
      }
    }
    return result;
  }

  /// <summary>
  /// Removes every copy of the letter, so a vowel that appears twice counts as found after one
  /// placement.
  /// </summary>
  private void RemoveVowelFromUnusedLettersList(int toyIndex) {
    List<ToyLetter> newToysLettersList = new List<ToyLetter>();
    foreach (ToyLetter oneLetter in unusedToysLetters) {
      if ((int)oneLetter != toyIndex) {
        newToysLettersList.Add(oneLetter);
      }
    }
    unusedToysLetters = newToysLettersList;
  }
  
  /// <summary>
  /// Unsubscribing before subscribing keeps a single rod handler after repeated mode changes.
  /// Finger mode, or a forced wait, gives 3.5 s to pick up the instrument instead of 2.5 s.
  /// </summary>
  public void OnModeSelected() {
    if (ControllerUI.instance) ControllerUI.instance.SetOpenModeMenuButtonEnabled(true);
    ListenForUserInput(false);
    ListenForUserInput(waitingForUserInputRightNow);
    if (tray) {
      tray.OnModeSelected();
    }
    if (GameSettings.waitForUserPickingUpInstrument || !BRILELORManager.instance.withRods) {
      GameSettings.waitForUserToPickUpInstrumentDuration = 3.5f;
    } else {
      GameSettings.waitForUserToPickUpInstrumentDuration = 2.5f;
    }
  }
  
  /// <summary>
  /// The finger buttons are shown only while input is awaited and rods are not in use. In rod mode
  /// they are always hidden.
  /// </summary>
  public void ListenForUserInput(bool shouldWe) {
    if (shouldWe) {
      BRILELORManager.instance.OnRodsDetected += HandleRodsDetected;
      
      if ((!BRILELORManager.instance.withRods) && FingerModeButtonsController.instance) {
        FingerModeButtonsController.instance.Show();
        FingerModeButtonsController.instance.SetButtonCollidersEnabled(true);
      }
    } else {
      BRILELORManager.instance.OnRodsDetected -= HandleRodsDetected;
      
      if ((!BRILELORManager.instance.withRods) && FingerModeButtonsController.instance) {
        FingerModeButtonsController.instance.Hide();
        FingerModeButtonsController.instance.SetButtonCollidersEnabled(false);
      }
    }
    
    if (BRILELORManager.instance.withRods) {
      if (FingerModeButtonsController.instance) FingerModeButtonsController.instance.Hide();
    }
  }

  public void HandleRodsDetected(List<BRILELORFoundRod> foundRods) {
    if (ControllerUI.instance && ControllerUI.instance.isInModeSelection) {
      return;
    }

    // subStepIndex is the position in waitingActions of the letter being waited for. It starts at
    // 0 in ExecuteExaminationStep and is advanced by WaitForMultiVowelInput after each correct
    // placement.
    WaitingAction waitingAction = waitingActions[subStepIndex];
    Debug.Log("HandleRodsDetected():subStepIndex:" + subStepIndex + ",waitingAction.waitingForToy:" + waitingAction.waitingForToy);
    if (usedLetters == null) {
      usedLetters = new List<int>();
    }

    // Only the first detected rod is read. Rod numbers 1 to 5 become letter indexes 0 to 4, the
    // same indexes IsLetterAlreadyUsed and RemoveVowelFromUnusedLettersList compare against.
    int placedLetterIndex = foundRods[0].rod.number - 1;
    // Placing a rod already placed this step is recorded here. In tongue play it later repeats the
    // VO instead of advancing.
    wasLetterAlreadyUsedThisExaminationStep = IsLetterAlreadyUsed(placedLetterIndex);
    if (!wasLetterAlreadyUsedThisExaminationStep) {
      usedLetters.Add(placedLetterIndex);
    }

    if (patientType == PatientType.TongueBoy) {
      if (foundRods != null && foundRods.Count > 0) {
        Debug.Log("Tongue.HandleOnRodsDetected(),foundRods[0].rod.number:" + foundRods[0].rod.number);
      }
      for (int i = 0; i < Tongue.instance.letters.Count; i++) {
        TongueLetter letter = Tongue.instance.letters[i];
        if (letter.vowel && foundRods[0].rod.number == letter.toy) {
          letter.transform.localScale = Vector3.zero;
          letter.textMesh.text = letter.letterText;
          letter.shadow.enabled = true;
          letter.GetOrAddComponent<ScaleTweenable>().TweenScale(letter.orgScale.x, 0.5f, 0f, iTween.EaseType.easeOutElastic);
          letter.found = true;
        }
      }
      if (!wasLetterAlreadyUsedThisExaminationStep && usedLetters != null) {
        AudioLib.instance.PlaySFXCorrectSpellMagBoy(usedLetters.Count - 1);
      }
      Tongue.instance.CheckIfAllFound();
      if (!wasLetterAlreadyUsedThisExaminationStep) {
        RemoveVowelFromUnusedLettersList(placedLetterIndex);
      }
      if (currentExaminationStep != null && currentExaminationStep.type == ExaminationStepType.GameplayInteraction) {
        MainWordInfo currentWordInfo = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex];
        vowelsTray.ToggleLettersOnTrayAsNeeded(currentWordInfo.targetWord, currentWordInfo.targetWordToyNrs);
      }
    }

    Debug.Log("subStepIndex:" + subStepIndex + ", waitingActions.Count:" + waitingActions.Count);
    if (patientType == PatientType.TongueBoy && wasLetterAlreadyUsedThisExaminationStep && !isInExtroStep()) {
      ExaminationVOController.instance.RepeatVO();
    }

    int rodNumber = foundRods[0].rod.number;
    // The rod is accepted if it is the one this sub-step waits for. When
    // allowPlacingToysInAnyOrder is set, any not-yet-used rod is also accepted. Anything else
    // falls through to the mistake handling below.
    if (rodNumber == waitingAction.waitingForToy || (allowPlacingToysInAnyOrder && !wasLetterAlreadyUsedThisExaminationStep)) {
      AudioLib.instance.CancelInstructionsVO();
      vowelsTray.ShowNoLetters();
      StopCoroutine("ShowNeededLetterOnTimeOutForced");
      // The forced timeout hint points one letter ahead. That letter is the one needed after this
      // placement.
      StartCoroutine("ShowNeededLetterOnTimeOutForced", subStepIndex + 1);

      int wordCount = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words.Count;
      // Mathf.Min keeps the lookup inside the word list even if chosenWordIndex is larger than the
      // current level's list.
      MainWordInfo wordInfo = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[Mathf.Min(wordCount - 1, chosenWordIndex)];
      // These counters tell BlankVowelInWordWithAdjustedOffset which occurrence of a repeated
      // vowel is next. For "tooth", after one o the count is 1, so blanking starts at the second
      // o.
      switch (rodNumber) {
        case 1:
          wordInfo.aToyUsedCount++;
          break;
        case 2:
          wordInfo.eToyUsedCount++;
          break;
        case 3:
          wordInfo.iToyUsedCount++;
          break;
        case 4:
          wordInfo.oToyUsedCount++;
          break;
        case 5:
          wordInfo.uToyUsedCount++;
          break;
      }

      if (patientType != PatientType.TongueBoy) {
        if (subStepIndex >= waitingActions.Count - 1) {
          AudioLib.instance.PlaySFXCorrectSpellMagBoy(3);
        } else {
          AudioLib.instance.PlaySFXCorrectSpellMagBoy(subStepIndex);
        }
      }

      // Tongue play counts one more sub-step than the other modes. There, subStepIndex is not
      // advanced for repeated letters, so completion is reached only when it passes the last
      // index. Other modes finish on the last waiting action, which holds the instrument step.
      bool allLettersPlaced = (patientType == PatientType.TongueBoy && subStepIndex >= waitingActions.Count) || (patientType != PatientType.TongueBoy && subStepIndex >= waitingActions.Count - 1);
      if (allLettersPlaced) {
        waitingForUserInputRightNow = false;
        ListenForUserInput(false);
        waitingForInput = false;
        toyAlreadyUsedThisStep = true;
        // A repeated letter in tongue play must not complete the word a second time.
        if (!wasLetterAlreadyUsedThisExaminationStep || patientType != PatientType.TongueBoy) {
          Debug.Log("chosenDifficultyLevel:" + chosenDifficultyLevel + ",chosenWordIndex:" + chosenWordIndex + ",currentExaminationStep:" + currentExaminationStep + ",currentExaminationStep.instrument:" + currentExaminationStep.instrument);
          string completedWord = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWord;
          if (patientType != PatientType.TongueBoy) {
            if (currentExaminationStep.instrument != null) {
              StartCoroutine(FillWord(completedWord, currentExaminationStep.instrument.instrumentType));
            } else {
              StartCoroutine(FillWord(completedWord, InstrumentType.None));
            }
          } else {
            SetLabelText(completedWord);
          }
          StopCoroutine("ShowNeededLetterOnTimeOut");
          StopCoroutine("ShowAllLettersOnTimeOut");
        }
      }

      // On the last sub-step, PreWaitingAction prepares the instrument before running its action.
      // Earlier sub-steps run their placeholder straight away and rearm the hint timer.
      if (!wasLetterAlreadyUsedThisExaminationStep || patientType != PatientType.TongueBoy) {
        if (subStepIndex >= waitingActions.Count - 1) {
          StartCoroutine("PreWaitingAction", waitingAction);
        } else {
          vowelsTray.ShowNoLetters();
          StopCoroutine("ShowNeededLetterOnTimeOut");
          StopCoroutine("ShowNeededLetterOnTimeOutForced");
          StartCoroutine("ShowNeededLetterOnTimeOutForced", subStepIndex + 1);
          StartCoroutine(waitingAction.waitingForAction());
        }
      }
      return;
    }

    // Wrong rods count as mistakes only outside tongue play. The instructions VO is repeated from
    // the second mistake onward.
    if (patientType != PatientType.TongueBoy) {
      nbMistakes++;
      if (nbMistakes > 1) {
        AudioLib.instance.PlayVOInstructionsOnWrongAnswer();
      }
      AudioLib.instance.PlaySFXWrongReply();
      int nbMistakesBeforeHints = GameSettings.currentScaffoldingType == 1 ? nbMistakesBeforeHintsScaffoldingType1 : nbMistakesBeforeHintsScaffoldingType2;
      // Hints fire exactly once, on the mistake that reaches the threshold. Further mistakes don't
      // repeat them. Scaffolding type 1 uses 1000, so hints come only from the delayed Invoke in
      // WaitFor.
      if (nbMistakes == nbMistakesBeforeHints) {
        GiveHints();
      }
      ScaffoldingShowNeededLetter(subStepIndex);
    }
  }
  
  /// <summary>
  /// Pauses the running instrument action so the user can drag. It only works when
  /// allowStoppingAnimExecution is set, and each call clears that flag. StopAllCoroutines also ends
  /// every other coroutine on this controller, such as hint timers. ContinueWaitingAction restarts
  /// the action by name.
  /// </summary>
  public void StopCurrentWaitingAction() {
    Debug.Log("StopCurrentWaitingAction()");
    if (!allowStoppingAnimExecution) {
      return;
    }
    allowStoppingAnimExecution = false;
    if (currentExaminationStep.type == ExaminationStepType.GameplayInteraction) {
      playbackStopped = true;
      StopCoroutine("PreWaitingAction");
      if (currentInstrumentActionAsIEnumerator != null) {
        StopCoroutine(currentInstrumentActionAsIEnumerator);
      }
      StopAllCoroutines();
      
      if (currentInstrument) {
        iTween.Stop(currentInstrument.gameObject);
      }
      currentInstrument.ShowSparkles(false);
      Debug.Log("StopCurrentWaitingAction()");
      if (currentInstrument != null && currentInstrument.instrumentType != InstrumentType.None) {
        iTween.Stop(currentInstrument.gameObject);
      }
      allowContinuingAnimExecution = true;
    }
  }
  
  /// <summary>
  /// Restarts the paused action from the top by name. It runs only after a stop and outside the
  /// extro. Once the instrument is in place, the phase index is raised first, so the action skips
  /// the phases it already played.
  /// </summary>
  public void ContinueWaitingAction() {
    Debug.Log("ContinueWaitingAction(),allowContinuingAnimExecution:" + allowContinuingAnimExecution + ",currentInstrumentActionAsIEnumerator:" + currentInstrumentActionAsIEnumerator);
    if (!playbackStopped) {
      return;
    }
    if (!allowContinuingAnimExecution) {
      return;
    }
    if (isInExtroStep()) {
      return;
    }
    if (currentInstrument.hasReachedInPosition) {
      currentToolAnimStepIndex++;
    }
    playbackStopped = false;
    allowContinuingAnimExecution = false;
    StopCoroutine(currentInstrumentActionAsString);
    StartCoroutine(currentInstrumentActionAsString);
  }
  
  /// <summary>
  /// Runs once the word is complete. It plays the word's last assistant VO, clears hints, records
  /// where the instrument sits on the tray for the return tween, and marks the word complete so
  /// touches may drive the instrument. Then it waits the pick-up time and runs the action.
  /// </summary>
  IEnumerator PreWaitingAction(WaitingAction waitingAction) {
    AudioLib.instance.CancelInstructionsVO();
    LocalizableAudioClip[] targetVOList = null;
    MainWordInfo wordInfo = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex];
    targetVOList = wordInfo.assistantVOListLoc;
    if (targetVOList != null && targetVOList.Length > 0) {
      AudioLib.instance.PlayAssistantVO(targetVOList[targetVOList.Length - 1], 0.4f);
    }
    
    StopCoroutine("ShowNeededLetterOnTimeOutForced");
    StopCoroutine("ShowNeededLetterOnTimeOut");
    vowelsTray.ShowNoLetters();
    
    // Steps with no instrument, or with the tongue, run their action at once without the tray
    // preparation.
    if (currentInstrument && currentInstrument.instrumentType != InstrumentType.None && currentInstrument.instrumentType != InstrumentType.TongueBoy) {
      if (GameSettings.showSparklesOnInstrumentWhileOnTray) {
        currentInstrument.ShowSparkles(true);
      }
      tray.SwitchToPatientLayer();
      currentInstrumentActionAsIEnumerator = waitingAction.waitingForActionAsIEnumerator;
      currentInstrumentActionAsString = waitingAction.waitingForActionName;
      
      currentToolOnTrayPos = currentExaminationStep.instrument.gameObject.transform.position;
      currentToolOnTrayZRotation = currentExaminationStep.instrument.gameObject.transform.localEulerAngles.z;
      currentExaminationStep.completedWord = true;
      
      currentInstrument.SetDraggingSupportEnabled(true);
      currentInstrument.Shake();
      
      if (currentInstrument.useStandardInstrumentInteractionSupport) {
        yield return new WaitForSeconds(GameSettings.waitForUserToPickUpInstrumentDuration);
      } else {
        yield return null;
      }
      
      currentInstrument.StopEnticeRotation();
      currentInstrument.ShowSparkles(false);
    } else {
      yield return null;
    }
    StartCoroutine(waitingAction.waitingForAction());
  }
  bool wordHasAlreadyBeenPlayed {
    get {
      string playedWord = currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWord;
      return PlayerPrefs.HasKey("examination_" + displayName + "_stepIndex_" + currentExaminationStepIndex + "_word_" + playedWord + "_playCount");
    }
  }
  
  /// <summary>
  /// Shows the needed letter once after the scaffolding delay, unless a letter has been placed by
  /// then. A delay of -1 turns this hint off.
  /// </summary>
  IEnumerator ShowNeededLetterOnTimeOut(int offset) {
    Debug.Log("ShowNeededLetterOnTimeOut()");

    if (waitingForInput && !toyAlreadyUsedThisStep) {
      float targetDelay = GameSettings.currentScaffoldingType == 1 ? timeBeforeShowingCorrectLetterScaffoldingType1 : timeBeforeShowingCorrectLetterScaffoldingType2;
      if (targetDelay != -1f) {
        yield return new WaitForSeconds(targetDelay);
        if (waitingForInput && !toyAlreadyUsedThisStep) {
          ScaffoldingShowNeededLetter();
        }
      }
    }

    yield return 0;
  }

  /// <summary>
  /// Like ShowNeededLetterOnTimeOut, but it shows the letter regardless of progress, at the given
  /// offset into the vowel list.
  /// </summary>
  IEnumerator ShowNeededLetterOnTimeOutForced(int offset) {
    float targetDelay = GameSettings.currentScaffoldingType == 1 ? timeBeforeShowingCorrectLetterScaffoldingType1 : timeBeforeShowingCorrectLetterScaffoldingType2;
    if (targetDelay != -1f) {
      yield return new WaitForSeconds(targetDelay);
      ScaffoldingShowNeededLetter(offset);
    }
    yield return 0;
  }
  
  /// <summary>
  /// Shows every letter on the tray after the delay, but only while no mistake has been made.
  /// Scaffolding type 1 has -1 and never does this. Tongue play never does.
  /// </summary>
  IEnumerator ShowAllLettersOnTimeOut() {
    Debug.Log("ShowAllLettersOnTimeOut()");

    if (nbMistakes > 0) {
      yield return null;
    } else {
      if (waitingForInput && !toyAlreadyUsedThisStep) {
        float targetDelay = GameSettings.currentScaffoldingType == 1 ? timeBeforeShowingAllLettersScaffoldingType1 : timeBeforeShowingAllLettersScaffoldingType2;
        if (targetDelay != -1f) {
          yield return new WaitForSeconds(targetDelay);
          if (waitingForInput && !toyAlreadyUsedThisStep) {
            if (patientType != PatientType.TongueBoy) {
              vowelsTray.ShowAllLetters();
            }
          }
        }
      }
      yield return 0;
    }
  }
  
  /// <summary>
  /// Sets up input for a word. It starts the timeout hints (show all only for words played before),
  /// shows the blanked word and sends the tray in. After 0.8 s the word drops, and after another
  /// 0.8 s the vowel drawer opens. The wobble hint is scheduled last.
  /// </summary>
  IEnumerator WaitFor(List<WaitingAction> actions, string actionName, InstrumentType instrumentType) {
    waitingForInput = true;
    toyAlreadyUsedThisStep = false;
    StartCoroutine("ShowNeededLetterOnTimeOut", 0);
    if (wordHasAlreadyBeenPlayed) {
      StartCoroutine("ShowAllLettersOnTimeOut");
    }
    
    StopHints();
    SetLabelText(AddBlanks(actionName, currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWordToyNrs, true));
    wordWithBlanks.text = string.Empty;
    // waitingActions must be set before listening starts, because HandleRodsDetected indexes it
    // immediately.
    waitingActions = actions;
    waitingForUserInputRightNow = true;

    ListenForUserInput(true);
    
    tray.SetinstrumentUsed(instrumentType, false);
    tray.ShowInstrument(instrumentType);
    
    AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, AudioLib.instance.sfxTraySlideIn);
    
    tray.GetOrAddComponent<PositionTweenable>().TweenXYPosition(trayTargetIn, 0.5f, 0f, iTween.EaseType.linear);
    yield return new WaitForSeconds(0.8f);
    word.GetOrAddComponent<PositionTweenable>().TweenYPosition(wordTargetIn, 1f, 0f, iTween.EaseType.easeOutBounce);
    yield return new WaitForSeconds(0.2f);
    AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, AudioLib.instance.sfxWordAppears);
    yield return new WaitForSeconds(0.6f);
    
    tray.openVowelsTray(vowelsTrayPosition);
    AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, AudioLib.instance.sfxVowelDrawer);
    
    if (currentExaminationStep != null) {
      vowelsTray.ToggleLettersOnTrayAsNeeded(actionName, currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWordToyNrs);
    }

    float delayBeforeHints = GameSettings.currentScaffoldingType == 1 ? delayBeforeHintsScaffoldingType1 : delayBeforeHintsScaffoldingType2;
    Invoke("GiveHints", delayBeforeHints);
  }
  private float delayBeforeHintsScaffoldingType1 = 5f;
  private float delayBeforeHintsScaffoldingType2 = 5f;
  
  private int nbMistakesBeforeHintsScaffoldingType1 = 1000;
  private int nbMistakesBeforeHintsScaffoldingType2 = 2;
  
  private float timeBeforeShowingAllLettersScaffoldingType1 = -1f;
  private float timeBeforeShowingAllLettersScaffoldingType2 = 2f;
  private float timeBeforeShowingCorrectLetterScaffoldingType1 = 1f;
  private float timeBeforeShowingCorrectLetterScaffoldingType2 = 1f;

  private int nbMistakesBeforeShowingAllLettersInScaffoldingType1 = -1;
  private int nbMistakesBeforeShowingAllLettersInScaffoldingType2 = 2;
  private int nbMistakesBeforeShowingNeededLetterInScaffoldingType1 = 3;
  private int nbMistakesBeforeShowingNeededLetterInScaffoldingType2 = 3;

  private List<WaitingAction> waitingActions = new List<WaitingAction>();
  
  /// <summary>
  /// Shows the finished word, closes the vowel drawer, and after 0.3 s frees the instrument from
  /// the tray so it can move.
  /// </summary>
  IEnumerator FillWord(string actionName, InstrumentType instrumentType) {
    Debug.Log("FillWord(),instrumentType:" + instrumentType);
    StopHints();
    SetLabelText(actionName);
    tray.closeVowelsTray();
    AudioSourceTypeUtils.PlayOneShotControlled(DoctorAudioManager.instance.source, AudioLib.instance.sfxVowelDrawer);
    yield return new WaitForSeconds(0.3f);
    tray.UnlinkInstrument(instrumentType);
  }

  IEnumerator MoveOutWord() {
    word.GetOrAddComponent<PositionTweenable>().TweenYPosition(wordTargetOut, 0.75f, 0.25f, iTween.EaseType.easeOutExpo);
    yield return null;
  }
  
  /// <summary>
  /// Out-of-range difficulty or word indexes are ignored rather than indexed.
  /// </summary>
  void ScaffoldingShowNeededLetter(int offset = 0) {
    if (patientType != PatientType.TongueBoy) {
      if (vowelsTray && currentExaminationStep != null && currentExaminationStep.type == ExaminationStepType.GameplayInteraction && currentExaminationStep.difficultyLevels != null && chosenDifficultyLevel <= currentExaminationStep.difficultyLevels.Count - 1 && chosenWordIndex <= currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words.Count - 1) {
        StopCoroutine("ShowAllLettersOnTimeOut");
        vowelsTray.OnlyShowNeededLetter(currentExaminationStep.difficultyLevels[chosenDifficultyLevel].words[chosenWordIndex].targetWordToyNrs, offset);
      }
    }
  }

  /// <summary>
  /// Wobbles the letter awaited at the current sub-step. StopHints only stops the first entry's
  /// wobble.
  /// </summary>
  void GiveHints() {
    if (waitingForInput && waitingActions != null && vowelsTray) {
      vowelsTray.Wobble(waitingActions[subStepIndex].waitingForToy, true);
    }
  }

  void StopHints() {
    CancelInvoke("GiveHints");
    if (waitingActions != null && waitingActions.Count > 0) {
      vowelsTray.Wobble(waitingActions[0].waitingForToy, false);
    }
  }
  
  /// <summary>
  /// One entry per vowel of the word: the rod number expected, plus the coroutine to run when it
  /// arrives. The name lets the action be restarted with StartCoroutine by string.
  /// </summary>
  class WaitingAction {
    public int waitingForToy;
    public ToyAction waitingForAction;
    public IEnumerator waitingForActionAsIEnumerator;
    public string waitingForActionName;
      
    public WaitingAction (int toy, ToyAction action, IEnumerator paramWaitingForActionAsIEnumerator, string paramWaitingForActionName) {
      waitingForToy = toy;
      waitingForAction = action;
      waitingForActionAsIEnumerator = paramWaitingForActionAsIEnumerator;
      waitingForActionName = paramWaitingForActionName;
    }
  }

  public delegate IEnumerator ToyAction();
  protected static ExaminationController _instance;
  
  /// <summary>
  /// Lazy lookup, cached on first use. It stays null, with a log message, if the scene has no
  /// controller.
  /// </summary>
  public static ExaminationController instance {
    get {
      if (_instance == null) {
        _instance = FindObjectOfType(typeof(ExaminationController)) as ExaminationController;
        if (_instance == null) {
          Debug.Log("Warning: there should always be an instance of ExaminationController in the scene.");
        }
      }
      return _instance;
    }
  }
}
