/*
 * Runs the title screen and the waiting room in one scene. Start rotates each patient's
 * examination using PlayerPrefs, and OnExaminationIndexChanged loads idle animations from
 * Resources, seats the three patients in random chairs and tweens the camera in. A tap on the
 * title screen plays the blood-pressure cuff and then goes to the waiting room, either directly or
 * through mode selection or the unlock screen. A patient tap in the waiting room starts loading
 * the game scene with activation held back and plays that patient's stand-up animation. Near the
 * end of that animation the curtain scrolls in and the scene is allowed to activate. currentState
 * gates both tap handlers, and the camera coroutine is started by name so that it can be stopped
 * by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnionAssets.FLE;
using Rentaza.CrossPromo;


public class WaitingRoomController : MonoBehaviour {
	
	/// <summary>
	/// Update only handles title taps in titlescreen, and HandlePatientButtonPress only acts in
	/// waitingRoom. Moving to triggeredSwitchToGame after the first patient tap therefore blocks
	/// any further taps.
	/// </summary>
	public enum State
	{
		titlescreen,
		waitingRoom,
		settings,
		triggeredSwitchToGame,
		modeSelection
	}
	
	public GameObject titleLogo;
	public GameObject cuffWithPlayButton;
	public List<SpriteRenderer> magazineStacks;
	public AudioClip sfxPressPlay;
	public List<Patient> patients;
	
	/// <summary>
	/// Set by the first accepted title-screen tap so further taps cannot restart
	/// CheckBloodPressure. SwitchBackToTitlescreen clears it.
	/// </summary>
	bool alreadyTriggeredSwitchToWaitingRoom;
	/// <summary>
	/// Chosen in HandlePatientButtonPress and later read by the stand-up loader, PlayStandupAnim
	/// and the frame listener.
	/// </summary>
	Patient targetPatient;

	public List<AudioClip> bgMusicClips;

	int currentBGMusicIndex;

	public AfterEffectAnimation aeAnimationGirl;
	public AfterEffectAnimation aeAnimationXrayBoy;
	public AfterEffectAnimation aeAnimationMagazineBoy;

	/// <summary>
	/// The animation whose enter_frame events decide when to leave for the game scene.
	/// </summary>
	AfterEffectAnimation targetAEAnimation;

	public State currentState;

	public bool showDebugUI;

	/// <summary>
	/// Lets SwitchToWaitingRoom scroll the curtain out on a return visit. It is cleared once used
	/// there.
	/// </summary>
	[HideInInspector]
	public bool switchedBackToTitlescreenFromWaitingRoom;

	/// <summary>
	/// Static, so the last chosen patient's label survives scene loads. It reads "Unknown" until a
	/// patient is picked.
	/// </summary>
	private static string _labelPatient = "Unknown";

	public static string labelPatient
	{
		get
		{
			return _labelPatient;
		}
		
		private set
		{
			_labelPatient = value;
		}
	} 

	/// <summary>
	/// Advances and wraps around. With 3 clips, index 2 becomes 3, which is greater than 2, so it
	/// resets to 0.
	/// </summary>
	void PlayNextBGMusic()
	{
		currentBGMusicIndex++;
		if (currentBGMusicIndex > bgMusicClips.Count - 1)
		{
			currentBGMusicIndex = 0;
		}
		
		PlayBgMusic(currentBGMusicIndex);

	}
	
	/// <summary>
	/// The default -1 picks a random clip. The int overload of Random.Range excludes its upper
	/// bound, so the result lies in 0..Count-1. With an empty list the indexing below throws.
	/// </summary>
	void PlayBgMusic ( int targetMusicClipIndex = -1 )
	{
		if (targetMusicClipIndex == -1)
		{
			targetMusicClipIndex = UnityEngine.Random.Range(0, bgMusicClips.Count);
		}
		currentBGMusicIndex = targetMusicClipIndex;
		AudioManager.instance.musicSource.clip = bgMusicClips[targetMusicClipIndex];
		AudioManager.instance.musicSource.Play();
	}

	bool isEditor;

	public GameObject titlescreenElementsContainer;
	public GameObject titlescreenUIContainer;

	/// <summary>
	/// Set when the welcome VO starts. Update plays the waiting-for-selection VO 4 s after this
	/// time.
	/// </summary>
	float timeWelcomeVOEnds;
	bool alreadyPlayedWaitingForSelectionVO;

	public GameObject waterTankFX;
	public GameObject brusise;
	public GameObject waterFlow;

	public Transform magazineFrontTransform;

	/// <summary>
	/// Gives the three patients three distinct chair slots (0, 1, 2) and moves their containers to
	/// the matching chairXPositions. Patient 0 gets a random slot, patient 1 a different one, and
	/// patient 2 the slot left over. Example: patient 0 takes slot 1, patient 1 is mapped to 0, so
	/// only slot 2 is unused and patient 2 gets it.
	/// </summary>
	void RandomizePatientPositions()
	{

		List<int> takenViewIndices = new List<int>();

		// Range(0, 3) yields 0, 1 or 2. Patient 0 is forced to slot 2 when its examinationIndex is
		// 3.
		int targetViewIndex = UnityEngine.Random.Range(0, 3);

		if (patients[0].examinationIndex == 3)
		{
			targetViewIndex = 2;
		}
		takenViewIndices.Add(targetViewIndex);
		Patient m_patient = patients[0];
		m_patient.chairPositionIndex = targetViewIndex;
		Transform tr = m_patient.containerTransform;
		tr.localPosition = new Vector3(m_patient.chairXPositions[targetViewIndex], tr.localPosition.y, tr.localPosition.z);

		// All stacks are hidden first, so only the one at patient 1's slot is left visible.
		magazineStacks[0].gameObject.SetActive(false);
		magazineStacks[1].gameObject.SetActive(false);
		magazineStacks[2].gameObject.SetActive(false);
		// Maps patient 0's slot to a different one for patient 1: 0 becomes 1 or 2, 1 becomes 0,
		// and 2 becomes 0 or 1.
		if (targetViewIndex == 0)
		{
			targetViewIndex = UnityEngine.Random.Range(1, 3);
		}
		else if (targetViewIndex == 1)
		{
			targetViewIndex = 0;
		}
		else if (targetViewIndex == 2)
		{
			targetViewIndex = UnityEngine.Random.Range(0, 2);
		}

		magazineStacks[0].gameObject.SetActive(targetViewIndex == 0);
		magazineStacks[1].gameObject.SetActive(targetViewIndex == 1);
		magazineStacks[2].gameObject.SetActive(targetViewIndex == 2);

		takenViewIndices.Add(targetViewIndex);
		m_patient = patients[1];
		m_patient.chairPositionIndex = targetViewIndex;
		tr = m_patient.containerTransform;
		tr.localPosition = new Vector3(m_patient.chairXPositions[targetViewIndex], tr.localPosition.y, tr.localPosition.z);

		// Exactly two different slots are taken at this point, so exactly one flag stays false and
		// its slot goes to patient 2.
		bool zeroUsed = false;
		bool oneUsed = false;
		bool twoUsed = false;

		for (int i = 0; i < takenViewIndices.Count; i++)
		{
			if (takenViewIndices[i] == 0)
				zeroUsed = true; ;
			if (takenViewIndices[i] == 1)
				oneUsed = true; ;
			if (takenViewIndices[i] == 2)
				twoUsed = true; ;
		}

		if (!zeroUsed)
		{
			targetViewIndex = 0;
		}
		if (!oneUsed)
		{
			targetViewIndex = 1;
		}
		if (!twoUsed)
		{
			targetViewIndex = 2;
		}

		m_patient = patients[2];
		m_patient.chairPositionIndex = targetViewIndex;
		tr = m_patient.containerTransform;
		tr.localPosition = new Vector3(m_patient.chairXPositions[targetViewIndex], tr.localPosition.y, tr.localPosition.z);

		// The camera target size depends on patient 0's chair, so the zoom is restarted once the
		// camera has already moved in.
		if (camAlreadyZoomedIn || GameSettings.beenToWaitingRoom)
		{
			StopCoroutine("MoveAndZoomCamCoroutineWaitingRoom");
			StartCoroutine("MoveAndZoomCamCoroutineWaitingRoom");
		}

	}

	List<string> examinationNamesXrayBoy = new List<string>();
	List<string> examinationNamesGirl = new List<string>();
	List<string> examinationNamesMagazineBoy = new List<string>();

	/// <summary>
	/// Sets up music and UI, then either tweens the title elements in (first visit) or places them
	/// at once (return visit). It picks each patient's examination and either shows the title
	/// screen or goes straight to the waiting room. Examination loading runs later through a
	/// delayed Invoke.
	/// </summary>
	void Start () {

		if (ControllerUI.instance != null && ControllerUI.instance.isWidescreen)
		{
			Camera.main.orthographicSize = 33.86f;
		}

		if (ControllerUI.instance != null)
		{
			ControllerUI.instance.SetOpenModeMenuButtonEnabled(false);
		}

		PlayBgMusic();

		aeAnimationMagazineBoy.GoToAndStop(1);

		// On a return visit input opens almost at once. On a first visit sceneStartTime is pushed
		// 1.4 s ahead, so Update ignores taps while the logo and cuff tween in.
		if (GameSettings.beenToWaitingRoom)
		{
			ControllerUI.instance.EnableHomeButtonOnSwitchToMainMenu();
			sceneStartTime = Time.time;
			titleLogo.transform.localPosition = Vector3.zero;
			cuffWithPlayButton.transform.localPosition = Vector3.zero;

			ControllerSettingsPanel.HideInstance(false);
			MoreAppsButtonView.PullInstance(null);

			if (TextureDownloader.instance != null)
			{
				TextureDownloader.instance.allowDownload = false;
			}
		}
		else
		{
			Utils.GetOrAddComponent<PositionTweenable>(titleLogo).TweenPosition(Vector3.zero, 1f, 0f, iTween.EaseType.easeOutExpo);
			Utils.GetOrAddComponent<PositionTweenable>(cuffWithPlayButton).TweenPosition(Vector3.zero, 1f, 0.5f, iTween.EaseType.easeOutExpo);
			sceneStartTime = Time.time + 1.4f;
		}

		for (int i = 0; i < patients.Count; i++)
		{
			// Advances past the last played examination and wraps. Example: with 4 examinations
			// and a stored 3, the index becomes 4, which is above 3, so it resets to 0. Without a
			// stored key the index is random.
			if (PlayerPrefs.HasKey("patient_"+i+"_lastPlayedIndex"))
			{
				int lastPlayedIndex = PlayerPrefs.GetInt("patient_"+i+"_lastPlayedIndex");
				lastPlayedIndex++;
				if (lastPlayedIndex > (patients[i].examinations.Count - 1))
				{
					lastPlayedIndex = 0;
				}
				patients[i].examinationIndex = lastPlayedIndex;
			}
			else
			{
				patients[i].examinationIndex = UnityEngine.Random.Range(0, patients[i].examinations.Count);
			}
		}
		
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);

		examinationNamesXrayBoy = new List<string>();
		examinationNamesGirl = new List<string>();
		examinationNamesMagazineBoy = new List<string>();

		examinationNamesXrayBoy.Add("head worm");
		examinationNamesXrayBoy.Add("nose hose");
		examinationNamesXrayBoy.Add("broken ribs");
		examinationNamesXrayBoy.Add("trombone arm");

		examinationNamesGirl.Add("sore throat");
		examinationNamesGirl.Add("fever");
		examinationNamesGirl.Add("teeth problem");
		examinationNamesGirl.Add("hair problem");

		examinationNamesMagazineBoy.Add("regulations");
		examinationNamesMagazineBoy.Add("multimillionaire");
		examinationNamesMagazineBoy.Add("unsportsmanlike");
		examinationNamesMagazineBoy.Add("mouthwatering");
		examinationNamesMagazineBoy.Add("boatbuilders");
		examinationNamesMagazineBoy.Add("groundbreaking");
		examinationNamesMagazineBoy.Add("housewarming");
		examinationNamesMagazineBoy.Add("malfunctioned");

		mainCam = Camera.main;

		// If the curtain is not showing, the title screen is shown behind it. If it is already
		// showing, the title step is skipped and the waiting-room switch starts right away.
		if (!CurtainController.instance.isShowing)
		{
			titlescreenElementsContainer.SetActive(true);
			CurtainController.instance.Show();
		}
		else
		{
			StartCoroutine(SwitchToWaitingRoom());
		}

		aeAnimationMagazineBoy.Loop = true;

		// The delay is 0.2 s on a return visit and 2.5 s on a first visit, when the title intro is
		// still playing.
		if (GameSettings.beenToWaitingRoom)
		{
			Invoke("OnExaminationIndexChanged", 0.2f);
		}
		else
		{
			Invoke("OnExaminationIndexChanged", 2.5f);
		}
	}

	bool camAlreadyZoomedIn;
	bool alreadyWentToGameSceneOnce;
	bool alreadyTriggeredWelcomeVOSinceComingToScene;

	/// <summary>
	/// Camera tween targets and durations, set by MoveAndZoomCamCoroutineWaitingRoom before each
	/// use.
	/// </summary>
	float camSize = -1f;
	float camSizeTweenTime = -1f;
	Vector2 camPos = new Vector2(-1f, -1f);
	float camPosTweenTime = -1f;

	/// <summary>
	/// Set by patient selection, then used for LoadLevelAsync and copied to GameSettings before
	/// activation.
	/// </summary>
	string targetSceneName = string.Empty;

	/// <summary>
	/// For each patient, clamps examinationIndex (out of range becomes 0) and reads the
	/// examination's first idle play info. If that info has a waiting path, the old idle instance
	/// is replaced by a fresh one from Resources, parented and placed, and stand-up loads start for
	/// patients 0 and 2. The idle frame range is then played. Afterwards it updates patient 1's
	/// sprites and magazine, reseats everyone and restarts the camera.
	/// </summary>
	void OnExaminationIndexChanged ()
	{
		for (int j = 0; j < patients.Count; j++)
		{
			Patient m_patient = patients[j];
			if (m_patient.examinationIndex > m_patient.examinations.Count - 1)
			{
				m_patient.examinationIndex = 0;
			}
			Examination m_examination = m_patient.examinations[m_patient.examinationIndex];
			
			WaitingRoomAEAnimPlayInfo m_aeAnimInfo = m_examination.waitingRoomAEAnimPlayInfoIdle[0];
			
			// With an empty path the patient's existing animation instance is kept and simply
			// replayed.
			if (m_aeAnimInfo.afterEffectAnimationPathWaiting != string.Empty)
			{
				if (m_patient.afterEffectAnimation != null)
				{
					GameObject.Destroy(m_patient.afterEffectAnimation.gameObject);
				}

				Debug.Log("loading AE anim waiting room waiting: "+m_aeAnimInfo.afterEffectAnimationPathWaiting);
				GameObject m_asset = Resources.Load(m_aeAnimInfo.afterEffectAnimationPathWaiting) as GameObject;
				GameObject m_instance = Instantiate(m_asset) as GameObject;
				m_asset = null;
				m_patient.afterEffectAnimation = m_instance.GetComponent(typeof(AfterEffectAnimation)) as AfterEffectAnimation;
				m_patient.afterEffectAnimation.transform.parent = m_patient.containerTransform;
				// Local offsets depend on patient index and examination. Patient 0 has three
				// variants, patient 2 with examination 2 has its own, and all others share one.
				if (j == 0)
				{
					m_patient.afterEffectAnimation.transform.localPosition = new Vector3(-4.7f, -10.4f, -1.6f);
					if (m_patient.examinationIndex == 2)
					{
						m_patient.afterEffectAnimation.transform.localPosition = new Vector3(-5.46f, -10.4f, -1.6f);
					}
					else if (m_patient.examinationIndex == 3)
					{
						m_patient.afterEffectAnimation.transform.localPosition = new Vector3(-2.34f, -10.4f, -1.6f);
					}
					
				}
				else if (j == 2 && m_patient.examinationIndex == 2)
				{
					m_patient.afterEffectAnimation.transform.localPosition = new Vector3(-17.83f, -12.3f, -1.6f);
				}
				else
				{
					m_patient.afterEffectAnimation.transform.localPosition = new Vector3(-25.3f, -12.3f, -1.6f);
				}
				
				if (m_patient.afterEffectAnimation_Selected != null)
				{
					GameObject.Destroy(m_patient.afterEffectAnimation_Selected.gameObject);
				}
				
				
				// Only patients 0 and 2 preload a stand-up prefab. Each request is kept in a field
				// so GetAsyncLoadedInStandupAnimReady can wait on it after a tap.
				if (j == 0 || j == 2)
				{
					Debug.Log("loading in standup animation: "+m_aeAnimInfo.afterEffectAnimationPathSelected);
					if (j == 0)
					{
						requestXRayBoy = Resources.LoadAsync(m_aeAnimInfo.afterEffectAnimationPathSelected, typeof(GameObject));
						requestXRayBoy.priority = 0;
						requestXRayBoy.allowSceneActivation = false;
					}

					if (j == 2)
					{
						requestGirl = Resources.LoadAsync(m_aeAnimInfo.afterEffectAnimationPathSelected, typeof(GameObject));
						requestGirl.priority = 0;
						requestGirl.allowSceneActivation = false;
					}
				}
			}
			
			m_patient.afterEffectAnimation.PlayRange(m_aeAnimInfo.startFrame, m_aeAnimInfo.endFrame);
		}

		// Swaps patient 1's overridden renderers to the current examination's sprites by position.
		// AEOverrideSprites must hold at least as many entries as AEOverrideInRenderers.
		for (int i = 0; i < patients[1].AEOverrideInRenderers.Count; i++)
		{
			patients[1].AEOverrideInRenderers[i].sprite = patients[1].examinations[patients[1].examinationIndex].AEOverrideSprites[i];
		}


		// Update position of magazine moving around the corner of a bunch of stacks in the waiting room for the magazine boy

		if (patients[1].examinationIndex == 0 || patients[1].examinationIndex == 1 || patients[1].examinationIndex == 3)
		{
			// Examinations 0, 1 and 3 set y to -1586 and examination 6 sets -1611.41. Any other
			// index leaves the magazine's current y.
			magazineFrontTransform.localPosition = new Vector3(magazineFrontTransform.localPosition.x, -1586f, magazineFrontTransform.localPosition.z);
		}
		else if (patients[1].examinationIndex == 6)
		{
			magazineFrontTransform.localPosition = new Vector3(magazineFrontTransform.localPosition.x, -1611.41f, magazineFrontTransform.localPosition.z);
		}

		RandomizePatientPositions();

		if (camAlreadyZoomedIn || GameSettings.beenToWaitingRoom || currentState == State.waitingRoom || currentState == State.modeSelection)
		{
			StopCoroutine("MoveAndZoomCamCoroutineWaitingRoom");
			StartCoroutine("MoveAndZoomCamCoroutineWaitingRoom");
		}
		
		
		// On a return visit, this delayed call is what scrolls the curtain out once the waiting
		// room is active.
		if (GameSettings.beenToWaitingRoom && currentState == State.waitingRoom &&  CurtainController.instance.isShowing)
		{
			CurtainController.instance.ScrollCurtainOut(2f);
		}
		
	}


	Camera mainCam;

	/// <summary>
	/// Aims for size 18.3, or 22.07 when patient 0 sits in slot 2 with examination 3. A first visit
	/// waits 0.5 s, then tweens over 3 s for size and 3.5 s for position. A return visit first
	/// snaps to size 22 at a fixed spot, then tweens over 1 s and 1.5 s. After the size tween it
	/// hides the title containers and the water tank effect and sets camAlreadyZoomedIn.
	/// </summary>
	IEnumerator MoveAndZoomCamCoroutineWaitingRoom ()
	{
		camSize = 18.3f;

		if (patients[0].chairPositionIndex == 2 && patients[0].examinationIndex == 3)
		{
			camSize = 22.07f;
		}
		
		camPos = new Vector2(-5.8f, -6.73f);
		

		if (!GameSettings.beenToWaitingRoom)
		{
			yield return new WaitForSeconds(0.5f);

			camSizeTweenTime = 3f;
			camPosTweenTime = 3.5f;
		}
		else
		{
			mainCam.orthographicSize = 22f;
			mainCam.gameObject.transform.localPosition = new Vector3(-6.34f, -7.54f, -10f);
			yield return new WaitForSeconds(0.5f);
			camSizeTweenTime = 1f;
			camPosTweenTime = 1.5f;
		}
		
		if (patients[0].chairPositionIndex == 2 && patients[0].examinationIndex == 3)
		{
			camSize = 22.07f;
		}

		// Cancels any camera tween still running so the two new tweens do not fight an earlier
		// one.
		iTween.Stop(mainCam.gameObject);
		GettableComponent<SizeTweenable>.Get(mainCam.gameObject).TweenSize(camSize, camSizeTweenTime, 0f, iTween.EaseType.easeOutQuad);
		GettableComponent<PositionTweenable>.Get(mainCam.gameObject).TweenXYPosition(camPos, camPosTweenTime, 0f, iTween.EaseType.easeOutQuad);
		
		// The extra 0.1 s makes sure the size tween has finished before the title elements are
		// switched off.
		yield return new WaitForSeconds(camSizeTweenTime + 0.1f);

		ControllerUI.instance.EnableHomeButtonOnSwitchToMainMenu();
		titlescreenUIContainer.gameObject.SetActive(false);

		titlescreenElementsContainer.SetActive (false);
		waterTankFX.SetActive (false);
		camAlreadyZoomedIn = true;
		
	}


	public GameObject bloodPressureCuff;
	public GameObject bloodPressurePump;
	public RadialDial bloodPressureDial;

	public GameObject playbuttonArrow;

	/// <summary>
	/// Squeezes the pump to half width and the play arrow to 60% of playbuttonOrgScale, sets the
	/// dial target to -80, then restores both. It then goes to the waiting room directly if a play
	/// mode was already chosen, to the unlock screen for the ChineseGooglePlay store, or to mode
	/// selection otherwise. One second later the title container slides to x 246 over 2 s.
	/// </summary>
	IEnumerator CheckBloodPressure()
	{
		Vector3 cuffTrayPosition = bloodPressureCuff.transform.position;
		Vector3 cuffTrayAngles = bloodPressureCuff.transform.localEulerAngles;

		bloodPressureDial.isActive = true;
		
		iTween.ScaleTo(bloodPressurePump, iTween.Hash("scale", new Vector3(0.5f, 1f, 1f), "time", 0.5f));
		iTween.ScaleTo(playbuttonArrow, iTween.Hash("scale", new Vector3(playbuttonOrgScale * 0.6f, playbuttonOrgScale * 0.6f, 1f), "time", 0.5f));
		yield return new WaitForSeconds(0.25f);
		bloodPressureDial.target = -80f;
		yield return new WaitForSeconds(0.25f);
		iTween.ScaleTo(bloodPressurePump, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f));
		iTween.ScaleTo(playbuttonArrow, iTween.Hash("scale", new Vector3(playbuttonOrgScale * 1f, playbuttonOrgScale * 1f, 1f), "time", 0.5f));
		yield return new WaitForSeconds(0.25f);
		if (SwitchPlayButton.playModeSelected)
		{
			OnModeSelected();
		}
		else
		{
			if (StoreSelection.store == StoreSelection.Store.ChineseGooglePlay)
			{
				StartCoroutine(SwitchToUnlockScreen());
			}
			else
			{
				StartCoroutine(SwitchToModeSelection());
			}
		}
		yield return new WaitForSeconds(1f);
		Utils.GetOrAddComponent<PositionTweenable>(titlescreenElementsContainer).TweenPosition(new Vector3(246f, 4f, 0f), 2f, 0f, iTween.EaseType.easeOutExpo);
		yield return new WaitForSeconds(2.2f);
	
	}

	float timePressPlay;

	/// <summary>
	/// Restores the title UI and stops every coroutine on this component, including a running
	/// camera zoom. It re-arms the title tap. sceneStartTime is set 0.2 s in the past, so Update's
	/// 0.125 s guard is already passed. Example: at time 10 it becomes 9.8, and 10 &gt; 9.925
	/// holds.
	/// </summary>
	public void SwitchBackToTitlescreen()
	{
		switchedBackToTitlescreenFromWaitingRoom = true;

		SwitchPlayButton.ShowInstance();
		ControllerSettingsPanel.ShowInstance(true);
		MoreAppsButtonView.PushInstanceFromExternal();

		StopAllCoroutines();

		iTween.Stop(titlescreenElementsContainer);
		titlescreenElementsContainer.SetActive(true);
		titlescreenUIContainer.SetActive(true);
		titlescreenElementsContainer.transform.localPosition = new Vector3(4.6f, 4f, 0f);
		alreadyTriggeredSwitchToWaitingRoom = false;
		sceneStartTime = Time.time - 0.2f;
		currentState = State.titlescreen;

	}

	/// <summary>
	/// Ignored over overlay UI, during mode selection, or outside waitingRoom. Indices 0 to 2 each
	/// choose a scene name, an analytics label and a play counter. The state change makes only the
	/// first tap count.
	/// </summary>
	public void HandlePatientButtonPress (int targetIndex)
	{
		if (NGUIUtils.isCursorOverOverlayUI())
		{
			return;
		}

		if (ControllerUI.instance.isInModeSelection)
		{
			return;
		}

		if (currentState == State.waitingRoom)
		{
			ControllerUI.instance.SetOpenModeMenuButtonEnabled(false);

			GameSettings.patientIndex = targetIndex;
			switch (targetIndex)
			{
			case 0:
				targetSceneName = "patient_1_proto";
				targetPatient = patients[0];
				labelPatient = DoctorGAConstants.LABEL_BOY;
				GameSettings.patient0PlayCount++;
				break;
			case 1:
				targetSceneName = "patient_2_proto tongue";
				targetPatient = patients[1];
				labelPatient = DoctorGAConstants.LABEL_TONGUE;
				GameSettings.patient1PlayCount++;
				break;
			case 2:
				targetSceneName = "patient_3";
				targetPatient = patients[2];
				labelPatient = DoctorGAConstants.LABEL_GIRL;
				GameSettings.patient2PlayCount++;
				break;
			default:
				break;
			}
			

			if (targetIndex != 0)
			{
				AudioLib.instance.PlayVOWaitingRoomAfterSelection();
			}
			else
			{
				AudioLib.instance.PlayVOWaitingRoomPatientOnSelection();
			}

			currentState = State.triggeredSwitchToGame;

			// Stops the camera coroutine and any other coroutine on this component before the
			// switch to the game begins.
			StopAllCoroutines();

			GameSettings.examinationIndex = targetPatient.examinationIndex;

			GASingleton.LogMenuEvent(DoctorGAConstants.ACT_START_PATIENT, labelPatient);

			ControllerUI.instance.OnSwitchToIngame();

			targetPatient = patients[targetIndex];
			if (targetAEAnimation)
			{
				targetAEAnimation.removeEventListener(
					"enter_frame",
					new DataEventHandlerFunction(OnAEAnimationEnterFrame)
					);
			}
			targetAEAnimation = targetPatient.afterEffectAnimation;

			// Clamps the stored index to the last examination. Example: with 5 examinations and
			// index 7, examination 4 is used.
			Examination m_examination = targetPatient.examinations[Mathf.Min(targetPatient.examinations.Count - 1, GameSettings.examinationIndex)];

			targetAEAnimation.Loop = false;
			targetAEAnimation.Stop();

			// With activation held back, the scene loads in the background and only activates when
			// SwitchToGameplayScene sets allowSceneActivation to true.
			async = Application.LoadLevelAsync(targetSceneName);
			async.priority = 0;
			async.allowSceneActivation = false;
			
			// Patients 0 and 2 wait for their preloaded stand-up prefab. Patient 1 has none, so
			// both pending requests are dropped and the stand-up plays at once.
			if (targetIndex == 0 || targetIndex == 2)
			{
				StartCoroutine(GetAsyncLoadedInStandupAnimReady(targetIndex, m_examination));
			}
			else
			{
				requestXRayBoy = null;
				requestGirl = null;

				PlayStandupAnim(targetIndex, m_examination);
			}
			
		}
	}

	/// <summary>
	/// Keeps the request for the chosen patient and drops the other one. It waits for the load to
	/// finish, instantiates the prefab as afterEffectAnimation_Selected and moves it to x -100
	/// until PlayStandupAnim parents and places it, then plays the stand-up.
	/// </summary>
	IEnumerator GetAsyncLoadedInStandupAnimReady (int targetIndex, Examination targetExamination)
	{
		if (targetIndex == 0 || targetIndex == 2)
		{
			ResourceRequest targetRequest = null;

			if (targetIndex == 0)
			{
				targetRequest = requestXRayBoy;
				requestGirl = null;
			}

			if (targetIndex == 2)
			{
				targetRequest = requestGirl;
				requestXRayBoy = null;
			}


			// Relies on OnExaminationIndexChanged having started this patient's request. Yielding
			// a ResourceRequest resumes once its asset has loaded.
			yield return targetRequest;
			Debug.Log("targetIndex:"+targetIndex+",targetRequest:"+targetRequest+",requestXRayBoy:"+requestXRayBoy+",requestGirl:"+requestGirl);

			GameObject standupInstance = Instantiate(targetRequest.asset) as GameObject;
			targetRequest = null;
			targetPatient.afterEffectAnimation_Selected = standupInstance.GetComponent(typeof(AfterEffectAnimation)) as AfterEffectAnimation;
			targetPatient.afterEffectAnimation_Selected.transform.localPosition = new Vector3(-100f, targetPatient.afterEffectAnimation_Selected.transform.localPosition.y, 0f);
		
			yield return null;
			
			PlayStandupAnim(targetIndex, targetExamination);
		}
	}

	AsyncOperation async;

	/// <summary>
	/// Cache filled lazily by the instance property.
	/// </summary>
	protected static WaitingRoomController _instance;

	/// <summary>
	/// If the transition play info has a waiting path, it destroys the idle instance, makes the
	/// preloaded stand-up instance the target, and parents and places it under the patient's
	/// container. It then listens for frames and plays the transition range of the clamped
	/// examination passed in.
	/// </summary>
	void PlayStandupAnim (int targetIndex, Examination targetExamination)
	{
		WaitingRoomAEAnimPlayInfo m_aeAnimInfo;
		m_aeAnimInfo = targetPatient.examinations[targetPatient.examinationIndex].waitingRoomAEAnimPlayInfoTransitionToGameplay[0];
		if (m_aeAnimInfo.afterEffectAnimationPathWaiting != string.Empty)
		{
			if (targetPatient.afterEffectAnimation != null)
			{
				GameObject.Destroy(targetPatient.afterEffectAnimation.gameObject);
			}
			
			targetAEAnimation = targetPatient.afterEffectAnimation_Selected;
			targetAEAnimation.transform.parent = targetPatient.containerTransform;
			
			if (targetIndex == 0)
			{
				targetAEAnimation.transform.localPosition = new Vector3(-4.7f, -10.4f, -1.6f);
				if (targetPatient.examinationIndex == 2)
				{
					targetAEAnimation.transform.localPosition = new Vector3(-5.46f, -10.4f, -1.6f);
				}
				else if (targetPatient.examinationIndex == 3)
				{
					targetAEAnimation.transform.localPosition = new Vector3(-2.34f, -10.4f, -1.6f);
				}
				
			}
			else if (targetIndex == 2 && targetPatient.examinationIndex == 2)
			{
				targetAEAnimation.transform.localPosition = new Vector3(-19.83f, -15.16f, -1.6f);
			}
			else if (targetIndex == 2 && targetPatient.examinationIndex == 3)
			{
				targetAEAnimation.transform.localPosition = new Vector3(-25.3f, -10.61f, -1.6f);
			}
			else
			{
				targetAEAnimation.transform.localPosition = new Vector3(-25.3f, -12.3f, -1.6f);
			}
		}
		
		
		// This listener is what eventually triggers the scene switch, in OnAEAnimationEnterFrame.
		targetAEAnimation.addEventListener(
			"enter_frame",
			new DataEventHandlerFunction(OnAEAnimationEnterFrame));

		// Play animation with examination specific animation

		targetAEAnimation.PlayRange(targetExamination.waitingRoomAEAnimPlayInfoTransitionToGameplay[0].startFrame , targetExamination.waitingRoomAEAnimPlayInfoTransitionToGameplay[0].endFrame);
		
		Debug.Log("targetIndex:"+targetIndex+",GameSettings.examinationIndex:"+GameSettings.examinationIndex);

		// Is Magazine Boy.. if so can't see the gameover... so we have to tween down the image the game will show
		if (targetIndex == 1 && GameSettings.examinationIndex == 0)
		{
			// Looked up by full hierarchy path. If any name along the path differs, Find returns
			// null and the adjustment is skipped.
			GameObject magSplayed = GameObject.Find("magBoyContainer/AE WaitingRoom_Magazine_boy_master/SpritesHolder/shirt (Composition)/ChildAnchor/Magazine_master (Composition)/Composition/Magazine__front (Footage)");
			if (magSplayed != null)
			{
				magSplayed.transform.localPosition = new Vector3(magSplayed.transform.localPosition.x, -1595, magSplayed.transform.localPosition.z);
			}
		}
		
		
	}
	

	/// <summary>
	/// The event data is the current frame. The switch fires on the frame a set count before the
	/// end. Example: with 120 frames and bringCurtainInXFramesBeforeEnd of 20, it fires on frame
	/// 100. The listener is removed first so the switch starts only once.
	/// </summary>
	void OnAEAnimationEnterFrame (CEvent eventItem)
	{
		int currentFrame = (int)eventItem.data;

		if (currentFrame == targetAEAnimation.totalFrames - targetPatient.bringCurtainInXFramesBeforeEnd)
		{
			targetAEAnimation.removeEventListener(
				"enter_frame",
				new DataEventHandlerFunction(OnAEAnimationEnterFrame));
			
			OnAEAnimationCompletedSwitchToGameScene();
		
		}

	}
	
	void OnAEAnimationCompletedSwitchToGameScene ()
	{
		StartCoroutine(SwitchToGameplayScene());
	}

	/// <summary>
	/// Unity's overloaded == makes a destroyed component compare equal to null, so a late callback
	/// does nothing. It is reached directly from CheckBloodPressure and as the completion callback
	/// of the mode selection and unlock screens.
	/// </summary>
	public void OnModeSelected ()
	{
		if (this == null)
		{
			return;
		}

		Debug.Log("OnModeSelected()");

		GameSettings.modeHasAlreadyBeenSelectedOnce = true;

		ControllerUI.instance.SetOpenModeMenuButtonEnabled(true);

		if (instance != null)
		{
			StartCoroutine(SwitchToWaitingRoom());
		}

		SwitchPlayButton.HideInstance();
	}

	/// <summary>
	/// Hides the title UI, enters modeSelection and scrolls the curtain out. It waits the curtain's
	/// 2 s, then opens the unlock screen. That screen's first callback selects the toys mode and
	/// continues to the waiting room through the static instance.
	/// </summary>
	IEnumerator SwitchToUnlockScreen()
	{
		ControllerSettingsPanel.HideInstance(true);

		SwitchPlayButton.HideInstance();
		MoreAppsButtonView.PullInstance();

		currentState = State.modeSelection;
		CurtainController.instance.ScrollCurtainOut(2f);
		
		ControllerUI.instance.SetOpenModeMenuButtonEnabled(false);
		
		yield return new WaitForSeconds(2f);

		UnlockScreen.instance.GoToScreen (
			delegate
		      {
					ModeSelectionScreen.instance.SelectToys();
					instance.OnModeSelected();
			}, 
			null
		);

		yield return null;
	}

	/// <summary>
	/// Same preparation without the wait. The screen coroutine runs on ModeSelectionScreen's own
	/// component, so StopAllCoroutines here does not cancel it.
	/// </summary>
	IEnumerator SwitchToModeSelection()
	{
		ControllerSettingsPanel.HideInstance(true);

		SwitchPlayButton.HideInstance();
		MoreAppsButtonView.PullInstance();

		currentState = State.modeSelection;
		CurtainController.instance.ScrollCurtainOut(2f);
		
		ControllerUI.instance.SetOpenModeMenuButtonEnabled(false);
		
		ModeSelectionScreen.instance.StartCoroutine(ModeSelectionScreen.instance.GoToScreen(OnModeSelected));

		yield return null;
	}

	/// <summary>
	/// Re-arms the welcome VO after each level load.
	/// </summary>
	void OnLevelWasLoaded ()
	{
		alreadyTriggeredWelcomeVOSinceComingToScene = false;
	}

	/// <summary>
	/// Plays the welcome VO once per scene load. It scrolls the curtain out on a first visit or
	/// after SwitchBackToTitlescreen; on other return visits OnExaminationIndexChanged does that.
	/// It then enters waitingRoom and starts the camera coroutine by name so that StopCoroutine
	/// with that name can cancel it.
	/// </summary>
	IEnumerator SwitchToWaitingRoom()
	{
		if (!alreadyTriggeredWelcomeVOSinceComingToScene)
		{
			alreadyTriggeredWelcomeVOSinceComingToScene = true;
			AudioClip targetClip = AudioLib.instance.PlayVOWaitingRoomWelcome(0.5f);
			// Example: a 3 s clip starting at time 10 gives 15, so Update plays the
			// waiting-for-selection VO after time 19.
			timeWelcomeVOEnds = Time.time + targetClip.length + 2f;
		}

		if (GameSettings.beenToWaitingRoom)
		{
			ControllerUI.instance.EnableHomeButtonOnSwitchToMainMenu();
		}

		if (!GameSettings.beenToWaitingRoom || (GameSettings.beenToWaitingRoom && currentState == State.titlescreen && switchedBackToTitlescreenFromWaitingRoom))
		{
			switchedBackToTitlescreenFromWaitingRoom = false;

			if (CurtainController.instance.isShowing)
			{
				CurtainController.instance.ScrollCurtainOut(2f);
			}
		}
		
		currentState = State.waitingRoom;

		if (GameSettings.beenToWaitingRoom)
		{
			ControllerUI.instance.OnSwitchToTitlescreen();

		}

		if (!GameSettings.beenToWaitingRoom)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		StartCoroutine("MoveAndZoomCamCoroutineWaitingRoom");

	}

	/// <summary>
	/// Scrolls the curtain in and waits at least 2.1 s, longer when voice-over is on and the
	/// after-selection VO ends later. Example: VO ending at 15 with Time.time 11 gives 4.1 s. It
	/// then marks the waiting room as visited and lets the held scene activate.
	/// </summary>
	IEnumerator SwitchToGameplayScene ()
	{
		alreadyWentToGameSceneOnce = true;
		currentState = State.triggeredSwitchToGame;
		
		GameSettings.targetSceneName = targetSceneName;
		
		CurtainController.instance.ScrollCurtainIn(2f);
		
		float switchDelay = 2.1f;
		if (UserSettings.voiceOverEnabled)
		{
			switchDelay = Mathf.Max(2.1f, AudioLib.instance.timeCompletingWaitingRoomAfterSelectionVO - Time.time + 0.1f);
		}

		yield return new WaitForSeconds(switchDelay);

		StopCoroutine("MoveAndZoomCamCoroutineWaitingRoom");
		GameSettings.beenToWaitingRoom = true;
		async.allowSceneActivation = true;

	}

	bool enableDebugUIOnCheatCode = true;

	/// <summary>
	/// Input opens 0.125 s after sceneStartTime. In titlescreen, the first left click or tap that
	/// is not over UI and not behind an open unlock screen hides the title UI, plays the press
	/// sound and starts CheckBloodPressure. In waitingRoom, the waiting-for-selection VO plays
	/// once, 4 s after the welcome VO ends.
	/// </summary>
	void Update ()
	{
		if (gameObject.activeSelf && enabled)
		{
			if (Time.time > (sceneStartTime + 0.125f))
			{
				if (currentState == State.titlescreen)
				{
					if ((!alreadyTriggeredSwitchToWaitingRoom) && (!NGUIUtils.isCursorOverOverlayUI()) && !UnlockScreen.instance.open && Input.GetMouseButtonDown(0))
					{
						alreadyTriggeredSwitchToWaitingRoom = true;

						ControllerSettingsPanel.HideInstance(true);
						
						SwitchPlayButton.HideInstance();
						MoreAppsButtonView.PullInstance();
						ControllerUI.instance.OnSwitchedToMainMenu();

						AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source, sfxPressPlay);

						StartCoroutine(CheckBloodPressure());

					}
				}
				else if (currentState == State.waitingRoom)
				{
					if (Time.time > (timeWelcomeVOEnds + 4f) && !alreadyPlayedWaitingForSelectionVO)
					{
						alreadyPlayedWaitingForSelectionVO = true;
						AudioLib.instance.PlayVOWaitingRoomWaitingForSelection();
					}
				}
			}
		}

	}
	
	/// <summary>
	/// Finds and caches the scene's controller on first use. If none exists it logs a warning and
	/// returns null.
	/// </summary>
	public static WaitingRoomController instance 
	{
		get
		{
			if (_instance == null )
			{
				_instance = FindObjectOfType( typeof(WaitingRoomController) ) as WaitingRoomController;
				
				if(_instance == null )
				{
					Debug.Log("Warning: there should always be an instance of WaitingRoomController in the scene.");
				}
			}
			
			return _instance;
		}
	}

	private ResourceRequest requestXRayBoy;
	private ResourceRequest requestGirl;
	
	/// <summary>
	/// Starts huge so Update accepts no input until Start sets a real time.
	/// </summary>
	private float sceneStartTime = 1000000f;

	/// <summary>
	/// Base scale the play arrow is shrunk from and restored to in CheckBloodPressure.
	/// </summary>
	private float playbuttonOrgScale = 0.385882f;
}
