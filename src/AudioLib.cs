/*
 * Holds the voice-over and sound-effect clip lists and plays them through the audio sources of
 * DoctorAudioManager.instance: assistant lines on VOSource, patient lines on VOSource2, one-shot
 * effects on source and looping effects on sourceSFXLooped. Most calls pick a random clip with the
 * GetRandomClipFromList overloads. Timed lines are scheduled with coroutines. Float fields record
 * the Time.time at which a line will end, so later lines can wait for earlier ones or skip around
 * them. The instance property finds and caches the one AudioLib in the scene for other scripts.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class AudioLib : MonoBehaviour 
{

	/// <summary>
	/// Time.time at which the last immediate assistant line ends, plus 0.1 seconds. It is set in
	/// PlayAssistantVO and read by the first-time wait in PlayVOInstructionsCoroutine.
	/// </summary>
	private float assistantVOSourceIsFreeAgainAtTime = 0.0f;
	/// <summary>
	/// Iterator of the delayed assistant line that is still waiting, kept so a new delayed request
	/// can stop it before starting its own.
	/// </summary>
	private IEnumerator assistantVODelayedCoroutine;
	/// <summary>
	/// Time.time at which the after-selection line ends, set when that line starts; public for
	/// other scripts but hidden from the Inspector.
	/// </summary>
	[HideInInspector]
	public float timeCompletingWaitingRoomAfterSelectionVO;

    public AudioClip[] voListWaitingRoomWelcome;
    public LocalizableAudioClip[] voListWaitingRoomWelcomeLoc;

    public AudioClip[] voListWaitingRoomWaitingForSelection;
    public LocalizableAudioClip[] voListWaitingRoomWaitingForSelectionLoc;

	public AudioClip[] voListWaitingRoomXrayBoyBrokenRibsOnSelection;
	public AudioClip[] voListWaitingRoomXrayBoyNoseHoseOnSelection;
	public AudioClip[] voListWaitingRoomGeneralPatientXRayBoyOnSelection;

    public AudioClip[] voListWaitingRoomAfterSelection;
    public LocalizableAudioClip[] voListWaitingRoomAfterSelectionLoc;

	public AudioClip[] voListScaffoldingInstructionsToyMode;
    public LocalizableAudioClip[] voListScaffoldingInstructionsToyModeLoc;

	public AudioClip[] voListScaffoldingInstructionsToyModeOnWrongAnswer;
    public LocalizableAudioClip[] voListScaffoldingInstructionsToyModeOnWrongAnswerLoc;
	/// <summary>
	/// End of the last toy-mode wrong-answer line plus 0.2 seconds; no new wrong-answer line starts
	/// before then.
	/// </summary>
	private float timeAtWhichToPlayInstructionsOnWrongAnswerAgain = 0.0f;

	public AudioClip[] voListScaffoldingInstructionsFingerMode;
    public LocalizableAudioClip[] voListScaffoldingInstructionsFingerModeLoc;
	/// <summary>
	/// End of the last instructions line plus 0.2 seconds, set in both toy and finger mode.
	/// Wrong-answer lines also wait past it, so they never cut into the instructions.
	/// </summary>
	private float timeAtWhichToPlayInstructionsAgain = 0.0f;

    public AudioClip[] voListAllBetter;
    public LocalizableAudioClip[] voListAllBetterLoc;
    public AudioClip[] voListAllBetterGirlTooth;
    public LocalizableAudioClip[] voListAllBetterGirlToothLoc;
    public AudioClip[] voListGoodJobDoc;
    public LocalizableAudioClip[] voListGoodJobDocLoc;

    public AudioClip sfxTraySlideIn;
	public AudioClip sfxVowelDrawer;
	public AudioClip sfxWordAppears;

	public AudioClip[] sfxScanStartList;

	public List<AudioClip> sfxListToolUsageCompleted;
	public List<AudioClip> sfxListExaminationCompleted;
	public AudioClip[] sfxListCorrectSpellMagBoy;
	public AudioClip[] sfxListMagBoyTapTongue;
	public AudioClip sfxScanLoop;
	public AudioClip sfxScanStop;

	public AudioClip[] sfxListWrongReply;
	public AudioClip sfxWrongReplyGeneral;


	//Singleton	instance
	protected static AudioLib 			_instance;


  /// <summary>
  /// Returns the chosen clip so the caller can time itself by it. A nonzero delay sends the line
  /// through the delayed branch of PlayAssistantVO. The Loc array must not be empty, because
  /// GetRandomClipFromList indexes it without checking.
  /// </summary>
  public AudioClip PlayVOWaitingRoomWelcome(float delay = 0.0f)
  {
    LocalizableAudioClip targetClip = GetRandomClipFromList(voListWaitingRoomWelcomeLoc);
    this.PlayAssistantVO(targetClip, delay);
    return targetClip.clip;
  }

  public void PlayVOWaitingRoomWaitingForSelection()
  {
    // Stopping first cuts any line still sounding on VOSource before the new one starts.
    DoctorAudioManager.instance.VOSource.Stop();
    DoctorAudioManager.instance.VOSource.PlayOneShotControlled(GetRandomClipFromList(voListWaitingRoomWaitingForSelectionLoc));
  }

	/// <summary>
	/// Acts only for patient index 0, the x-ray boy. The clip depends on his examination: 1 gives
	/// the nose-hose line, 2 the broken-ribs line, any other a general line.
	/// </summary>
	public void PlayVOWaitingRoomPatientOnSelection()
	{
		if (GameSettings.patientIndex == 0)
		{
			AudioClip targetClip = null;

			if (WaitingRoomController.instance.patients[0].examinationIndex == 1)
			{
				targetClip = GetRandomClipFromList(voListWaitingRoomXrayBoyNoseHoseOnSelection);
			}
			else if (WaitingRoomController.instance.patients[0].examinationIndex == 2)
			{
				targetClip = GetRandomClipFromList(voListWaitingRoomXrayBoyBrokenRibsOnSelection);
			}
			else
			{
				targetClip = GetRandomClipFromList(voListWaitingRoomGeneralPatientXRayBoyOnSelection);
			}

			DoctorAudioManager.instance.VOSource2.PlayOneShotControlled(targetClip);

			//For main game selection
			float timeToPlayWaitingRoomAfterSelectionVO = targetClip.GetLengthIfNotNull(1.0f) / 1.5f;
			// Started by name, so StopCoroutine with the same string can cancel it.
			StartCoroutine("PlayVOWaitingRoomAfterSelectionCoroutine", timeToPlayWaitingRoomAfterSelectionVO);
		}
	}

	IEnumerator PlayVOWaitingRoomAfterSelectionCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		PlayVOWaitingRoomAfterSelection();
	}

  public void PlayVOWaitingRoomAfterSelection()
  {
	  DoctorAudioManager.instance.VOSource.Stop();
	  LocalizableAudioClip targetClip = GetRandomClipFromList(voListWaitingRoomAfterSelectionLoc);
	  // Recorded before the line plays: a 4-second clip started at Time.time 10 gives 14.
	  timeCompletingWaitingRoomAfterSelectionVO = Time.time + targetClip.length;
    DoctorAudioManager.instance.VOSource.PlayOneShotControlled(targetClip);
  }

  public void CancelInstructionsVO()
  {
    // Both coroutines are started by name, so these string stops find them. A line still waiting
    // to play is dropped as well as the one now sounding.
    StopCoroutine("PlayVOInstructionsCoroutine");
    StopCoroutine("PlayVOInstructionsOnWrongAnswerCoroutine");
    DoctorAudioManager.instance.VOSource.Stop();
  }
	
  public void PlayVOInstructions()
  {
	  StartCoroutine("PlayVOInstructionsCoroutine");
  }

  /// <summary>
  /// Reading this property writes the PlayerPrefs key for the current mode. The first read per mode
  /// therefore returns false, and every later read returns true until the key is deleted. Read it
  /// only once per instructions request.
  /// </summary>
  bool alreadyPlayedInstructionsVO
  {
    get
    {
		bool result = false;
		
		string playerPrefsKey = "alreadyPlayedInstructionsVO";
		// Toy mode and finger mode keep separate keys, so each mode gets its first-time timing
		// once.
		if (BRILELORManager.instance.withRods)
		{
			playerPrefsKey = "alreadyPlayedInstructionsVOToys";
		}
		else
		{
			playerPrefsKey = "alreadyPlayedInstructionsVOFingers";
		}
		
		if (PlayerPrefs.HasKey(playerPrefsKey))
		{
			result = true;
		}
		
		PlayerPrefs.SetInt(playerPrefsKey, 1);
		return result;
    }
  }

	IEnumerator PlayVOInstructionsCoroutine()
	{
		//Only play the first time!
		if (alreadyPlayedInstructionsVO)
		{
			// Repeat requests wait a flat 10 seconds.
			yield return new WaitForSeconds(10.0f);
		}
		else
		{
			//Wait for scanner selection to complete?..
			float delay = 3.5f;
			if (DoctorAudioManager.instance.VOSource.isPlaying)
			{
				// Waits at least 3.5 seconds, or longer if the assistant line ends later: when
				// that line ends 5 seconds from now, the wait is 5 seconds.
				delay = Mathf.Max (3.5f, assistantVOSourceIsFreeAgainAtTime - Time.time);
			}
			yield return new WaitForSeconds(delay);
		}

		if (BRILELORManager.instance.withRods)
		{
			LocalizableAudioClip targetClip = GetRandomClipFromList(voListScaffoldingInstructionsToyModeLoc);
			// The 0.2 seconds are a margin after the clip ends;
			// PlayVOInstructionsOnWrongAnswerCoroutine compares against this time.
			timeAtWhichToPlayInstructionsAgain = Time.time + targetClip.length + 0.2f;
          DoctorAudioManager.instance.VOSource.PlayOneShotControlled(targetClip);
		}
		else
		{
			LocalizableAudioClip targetClip = GetRandomClipFromList(voListScaffoldingInstructionsFingerModeLoc);
			timeAtWhichToPlayInstructionsAgain = Time.time + targetClip.length + 0.2f;
          DoctorAudioManager.instance.VOSource.PlayOneShotControlled(targetClip);
		}
	}
	

	public void PlayVOInstructionsOnWrongAnswer() 
	{
		StartCoroutine("PlayVOInstructionsOnWrongAnswerCoroutine");
	}
	
	IEnumerator PlayVOInstructionsOnWrongAnswerCoroutine()
	{
		// The checks below run after this 1.8-second wait, so they also see instructions that
		// started in the meantime.
		yield return new WaitForSeconds(1.8f);

		// Only toy mode has a wrong-answer line; in finger mode the coroutine ends without playing
		// anything.
		if (BRILELORManager.instance.withRods)
		{
			// Both earlier lines must have ended, margins included; otherwise the request is
			// dropped, not queued.
			if (Time.time > timeAtWhichToPlayInstructionsOnWrongAnswerAgain && Time.time > timeAtWhichToPlayInstructionsAgain)
			{
				DoctorAudioManager.instance.VOSource.Stop();

				LocalizableAudioClip targetClip = GetRandomClipFromList(voListScaffoldingInstructionsToyModeOnWrongAnswerLoc);
				timeAtWhichToPlayInstructionsOnWrongAnswerAgain = Time.time + targetClip.length + 0.2f;
				DoctorAudioManager.instance.VOSource.PlayOneShotControlled(targetClip);
			}
		}
	}


  public void PlayPatientVO(AudioClip[] voList)
  {
    // The OutsideProblemsBoy pitch and volume stay on VOSource2 afterwards, because no method here
    // sets them back.
    if (ExaminationController.instance.patientType == PatientType.OutsideProblemsBoy)
    {
      DoctorAudioManager.instance.VOSource2.pitch = 1.01f;
      DoctorAudioManager.instance.VOSource2.volume = 0.5f;
    }
    if (voList != null && voList.Length > 0)
    {
      // This branch gives the same clip the random pick would, since Random.Range(0, 1) returns 0.
      if (voList.Length == 1)
      {
        DoctorAudioManager.instance.VOSource2.PlayOneShotControlled(voList[0]);
      }
      else
        DoctorAudioManager.instance.VOSource2.PlayOneShotControlled(this.GetRandomClipFromList(voList));
    }
  }

  public void PlayPatientVO(List<AudioClip> voList)
  {
    if (ExaminationController.instance.patientType == PatientType.OutsideProblemsBoy)
    {
      DoctorAudioManager.instance.VOSource2.pitch = 1.01f;
      DoctorAudioManager.instance.VOSource2.volume = 0.5f;
    }
    if (voList != null && voList.Count > 0)
    {
      if (voList.Count == 1)
      {
        DoctorAudioManager.instance.VOSource2.PlayOneShotControlled(voList[0]);
      }
      else
      {
        DoctorAudioManager.instance.VOSource2.PlayOneShotControlled(this.GetRandomClipFromList(voList));
      }
    }
  }

  public void PlayPatientVO(AudioClip vo)
  {
    if (ExaminationController.instance.patientType == PatientType.OutsideProblemsBoy)
    {
      DoctorAudioManager.instance.VOSource2.pitch = 1.01f;
      DoctorAudioManager.instance.VOSource2.volume = 0.5f;
    }
    if (vo != null)
    {
      DoctorAudioManager.instance.VOSource2.PlayOneShotControlled(vo);
    }
  }
	
  /// <summary>
  /// A looping effect replaces the clip on sourceSFXLooped and restarts it, so only one loop plays
  /// at a time, and StopLoopingSFX ends it. Other effects play as one-shots on source. A null clip
  /// does nothing.
  /// </summary>
  public void PlaySFX(AudioClip targetClip, bool loop = false)
  {
    if (targetClip != null)
    {
      AudioSource audioSource = loop ? DoctorAudioManager.instance.sourceSFXLooped : DoctorAudioManager.instance.source;
      if (loop)
      {
        audioSource.clip = targetClip;
        audioSource.Play();
      }
      else
        audioSource.PlayOneShotControlled(targetClip);
    }
  }
	
  /// <summary>
  /// Picks one clip the way PlayPatientVO does, then routes it as the single-clip overload does. A
  /// null or empty array does nothing.
  /// </summary>
  public void PlaySFX(AudioClip[] list, bool loop = false)
  {
    Debug.Log("PlaySFX(),loop:"+loop+" $$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$");

    if(list != null && list.Length > 0)
    {
      AudioClip targetClip = null;
      if(list.Length == 1)
      {
        targetClip = list[0];
      }
      else
        targetClip = GetRandomClipFromList(list);

      AudioSource audioSource = loop ? DoctorAudioManager.instance.sourceSFXLooped : DoctorAudioManager.instance.source;
      if (loop)
      {
        audioSource.clip = targetClip;
        audioSource.Play();
      }
      else
      {
        if (targetClip != null)
        {
          Debug.Log(targetClip.name);
        }
        audioSource.PlayOneShotControlled(targetClip);
      }
    }
  }

  public void PlaySFX(List<AudioClip> list, bool loop = false)
  {
    if(list != null && list.Count > 0)
    {
      AudioClip targetClip = null;
      if(list.Count == 1)
      {
        targetClip = list[0];
      }
      else
        targetClip = GetRandomClipFromList(list);

      AudioSource audioSource = loop ? DoctorAudioManager.instance.sourceSFXLooped : DoctorAudioManager.instance.source;
      if (loop)
      {
        audioSource.clip = targetClip;
        audioSource.Play();
      }
      else
        audioSource.PlayOneShotControlled(targetClip);
    }
  }

  public void StopLoopingSFX()
  {
    DoctorAudioManager.instance.sourceSFXLooped.Stop();
  }

	/// <summary>
	/// With no delay the line plays at once on VOSource and its end time is recorded. Otherwise a
	/// delayed coroutine replaces any line still waiting, so only the latest delayed request plays.
	/// A null clip does nothing.
	/// </summary>
	public void PlayAssistantVO(LocalizableAudioClip clip, float delay = 0.0f)
	{
		if(clip != null)
		{
			if (delay == 0.0f)
			{
				//Special VOSource
				assistantVOSourceIsFreeAgainAtTime = Time.time + clip.length + 0.1f;
				DoctorAudioManager.instance.VOSource.PlayOneShotControlled(clip);
			}
			else
			{
				// The pending line is stopped by the iterator it was started with. The stop by name
				// below matches nothing, because the coroutine is started from an IEnumerator.
				if (assistantVODelayedCoroutine != null) StopCoroutine(assistantVODelayedCoroutine);
				StopCoroutine("PlayAssistantVODelayedCoroutine");
				StartCoroutine(assistantVODelayedCoroutine = PlayAssistantVODelayedCoroutine(clip, 0.5f));
			}
		}
	}

	IEnumerator PlayAssistantVODelayedCoroutine(LocalizableAudioClip clip, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (clip != null)
		{
			// Calls back with the default zero delay, so the immediate branch plays the clip and
			// sets assistantVOSourceIsFreeAgainAtTime.
			PlayAssistantVO(clip);
		}
	}

  /// <summary>
  /// Unlike the single-clip overload, these plays do not update assistantVOSourceIsFreeAgainAtTime.
  /// </summary>
  public void PlayAssistantVO(LocalizableAudioClip[] list)
  {
    if(list != null && list.Length > 0)
    {
      if(list.Length == 1)
      {
        DoctorAudioManager.instance.VOSource.PlayOneShotControlled(list[0]);
      }
      else
        DoctorAudioManager.instance.VOSource.PlayOneShotControlled(GetRandomClipFromList(list));
    }
  }

  public void PlayAssistantVO(List<LocalizableAudioClip> list)
  {
    if(list != null && list.Count > 0)
    {
      if(list.Count == 1)
      {
        DoctorAudioManager.instance.VOSource.PlayOneShotControlled(list[0]);
      }
      else
      {
        DoctorAudioManager.instance.VOSource.PlayOneShotControlled(GetRandomClipFromList(list));
      }
    }
  }
  

	/// <summary>
	/// Returns how long the caller should wait before moving on: the 2.5-second lead-in plus the
	/// clip, so a 3-second clip gives 5.5. With voice-over disabled it returns 0, though the
	/// coroutine still starts.
	/// </summary>
	public float PlayVOAllBetter(float delay)
	{
		float timeToWaitToMoveOn = 0.0f;
		
		LocalizableAudioClip targetVO = null;
		if (ExaminationController.instance.patientType == PatientType.OutsideProblemsGirl)
		{
			// Only the girl patient's tooth examination, matched by its exact displayName, gets
			// its own list.
			if (ExaminationController.instance.displayName == "examinationGirlTeethProblem")
			{
				targetVO = GetRandomClipFromList(voListAllBetterGirlToothLoc);
			}
			else
			{
				targetVO = GetRandomClipFromList(voListAllBetterLoc);
			}
		}
		else
		{
			targetVO = GetRandomClipFromList(voListAllBetterLoc);
		}
		
		if (targetVO != null && UserSettings.voiceOverEnabled)
		{
			timeToWaitToMoveOn = targetVO.length + 2.5f;
		}
		
		// Started by name, with the chosen clip as its argument.
		StartCoroutine("PlayVOAllBetterCoroutine", targetVO);
		
		return timeToWaitToMoveOn;
	}
	
	IEnumerator PlayVOAllBetterCoroutine(LocalizableAudioClip targetVO)
	{
		yield return new WaitForSeconds(2.5f);
    DoctorAudioManager.instance.VOSource.PlayOneShotControlled(targetVO);
	}
	
  
	public void PlayVOGoodJobDoc()
	{
		StartCoroutine("PlayVOGoodJobDocCoroutine");
	}
	
	IEnumerator PlayVOGoodJobDocCoroutine()
	{
		// After 2.3 seconds, any line still on VOSource is cut for this one.
		yield return new WaitForSeconds(2.3f);
    DoctorAudioManager.instance.VOSource.Stop();
    DoctorAudioManager.instance.VOSource.PlayOneShotControlled(GetRandomClipFromList(voListGoodJobDocLoc));
	}
	

	
	/// <summary>
	/// Each read picks again, so two reads can give different clips.
	/// </summary>
	public AudioClip sfxScanStart
	{
		get
		{
			return GetRandomClipFromList(sfxScanStartList);
		}
	}
	
	public void PlaySFXToolUsageCompleted(int index)
	{
		Debug.Log("PlaySFXToolUsageCompleted(),index:"+index);
		
		// Valid indices run from 0 to Count-1; any other index plays nothing instead of throwing.
		if (index > -1 && index <= sfxListToolUsageCompleted.Count-1)
		{
			AudioClip targetClip = sfxListToolUsageCompleted[index];
			DoctorAudioManager.instance.source.PlayOneShotControlled(targetClip);
		}
	}
	
	public void PlaySFXExaminationCompleted()
	{
		AudioClip targetClip = GetRandomClipFromList(sfxListExaminationCompleted);
		DoctorAudioManager.instance.source.PlayOneShotControlled(targetClip);
	}
	
	public void PlaySFXCorrectSpellMagBoy(int index)
	{
		Debug.Log("PlaySFXCorrectSpellMagBoy(),index:"+index);
		// Same bounds rule as the tool-usage list, checked against the array length.
		if (index > -1 && index <= sfxListCorrectSpellMagBoy.Length-1)
		{
			AudioClip targetClip = sfxListCorrectSpellMagBoy[index];
			DoctorAudioManager.instance.source.PlayOneShotControlled(targetClip);
		}
	}
	
	public void PlaySFXTapTongue()
	{
		DoctorAudioManager.instance.source.PlayOneShotControlled(GetRandomClipFromList(sfxListMagBoyTapTongue));
	}
	
	public void PlaySFXScanStart()
	{
		DoctorAudioManager.instance.source.PlayOneShotControlled(sfxScanStart);
	}
	
	public AudioClip sfxWrongReply
	{
		get
		{
			return GetRandomClipFromList(sfxListWrongReply);
		}
	}
	
	public void PlaySFXWrongReply()
	{
		// Plays the single general clip, not one from sfxListWrongReply.
		DoctorAudioManager.instance.source.PlayOneShotControlled(sfxWrongReplyGeneral);
	}
	
	
	//Misc helper functions    
	public AudioClip GetRandomClipFromList(AudioClip[] list)
	{
		// Random.Range with int arguments excludes its maximum, so the index runs from 0 to
		// Length-1 and every clip is equally likely. An empty collection throws an index exception
		// and a null one a NullReferenceException, so callers that don't check must pass non-empty
		// lists.
		return list[UnityEngine.Random.Range(0,list.Length)];
	}
	
	public AudioClip GetRandomClipFromList(List<AudioClip> list)
	{
		return list[UnityEngine.Random.Range(0,list.Count)];
	}

	public LocalizableAudioClip GetRandomClipFromList(LocalizableAudioClip[] list)
	{
		return list[UnityEngine.Random.Range(0,list.Length)];
	}

	public LocalizableAudioClip GetRandomClipFromList(List<LocalizableAudioClip> list)
	{
		return list[UnityEngine.Random.Range(0,list.Count)];
	}



	//Singleton asset behaviour
	public static AudioLib instance
	{
		get
		{	
			if (_instance == null)
			{
				// Found once and then cached. Unity's overloaded null check treats a destroyed
				// instance as null, so the scene is searched again after it is gone. If no
				// instance exists, the warning is logged and null is returned.
				_instance = FindObjectOfType(typeof(AudioLib)) as AudioLib;
				
				if (_instance == null)
				{
					Debug.Log("Warning: there should always be an instance of AudioLib in the scene.");
				}
			}
			
			return _instance;
		}	
	}   
}
