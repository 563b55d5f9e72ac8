/*
 * Runs a persistent, single-instance UI layer that shows one menu panel at a time by UIState and
 * handles the in-game home buttons as scenes change. Awake keeps the first instance, destroys
 * duplicates together with their parent, records the rest positions of the rod graphics, and picks
 * the first menu. ShowMenu is the hub: it stops the animations of the state being left, records
 * the new state, toggles every panel listed in UIMenusInfo, and then starts the entry animation
 * for the new state. Other scene controllers call the OnSwitch handlers, and each one resets the
 * UI to idle and sets which home button is visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ControllerUI : MonoBehaviour
{
	public Texture2D homeButtonActiveTextureIngame;
	public Texture2D homeButtonActiveTextureWaitingRoom;
	public GameObject openModeMenuButtonFingers;
	public GameObject openModeMenuButtoToys;
	public Animation reminderRodsUnityAnimation;
	
	public UIButton ingameHomeButton1;
	public UIButton ingameHomeButton2;
	public UITexture ingameHomeButton2UITexture;
	
	public Camera overlayUICam;
	public GameObject noRodsNumberSelectionGameNotUnlockedPanel;
	public GameObject noRodsNumberSelectionGameUnlockedPanel;
	public GameObject informationOnRodsButtonPanel;
	public GameObject settingsMenuGO;
	public GameObject homeButtonContainerGO;
	public GameObject noRodModeNumber4Button;
	public GameObject noRodModeNumber5Button;
	public GameObject[] preAnimHaveToReleaseCoinsNumbers;
	public GameObject[] firstPlayRods;
	public GameObject[] reminderRods;
	public Transform[] firstPlayRodsStartPositionTransforms;
	/// <summary>
	/// Filled in Awake with the local positions of the non-null firstPlayRods, in array order.
	/// </summary>
	private List<Vector3> firstPlayRodsTargetPositions;
	private List<Vector3> firstPlayRodsTargetLocalEulerAngles;
	/// <summary>
	/// Filled in Awake with entries only for non-null rods, but EnableRodReminderInstructions reads
	/// it by reminderRods index. The two stay aligned only when no reminderRods element is null.
	/// </summary>
	private List<Vector3> reminderRodsTargetPositions;
	
	public GameObject playButtonCircle;
	public GameObject playButtonArrow;
	public UIToggle toggleAnimSelection;
	
	public GameObject numbersDisplayTL;
	public GameObject numbersDisplayTR;
	/// <summary>
	/// The menu ShowMenu last matched. The next ShowMenu hides its child panels, and it stays null
	/// until some menu matches.
	/// </summary>
	private MenuInfo chosenMenuInfo;
	public GameObject[] hudNumbers;
	public static bool withNumbers;

	public List<MenuInfo> UIMenusInfo;
	public UIState currentUIState;
	

	public bool isWidescreen
	{
		get
		{
			// Compares the aspect ratio with 1.4. For example, 1920x1080 gives 1.78 (widescreen)
			// and 1024x768 gives 1.33 (not widescreen).
			float ratio = (float)Screen.width / (float)Screen.height;
			bool response =  ratio > 1.4f;
			Debug.Log ("_isWidescreen:" + response + ",Screen.width/Screen.height:" + ratio);
			
			return response;
		}
	}
	
	private static ControllerUI _instance;
	
	/// <summary>
	/// Called before the switch into a game: both home buttons and the mode menu button are hidden.
	/// OnSwitchedToIngame shows them again afterwards.
	/// </summary>
	public void OnSwitchToIngame()
	{
		Debug.Log ("ControllerUI.OnSwitchToIngame()");

		ShowMenu(UIState.idle);
		ingameHomeButton1.gameObject.active = false;
		ingameHomeButton2.gameObject.active = false;

		SetOpenModeMenuButtonEnabled(false);
	}
	
	public void OnSwitchedToIngame()
	{
		Debug.Log("ControllerUI.OnSwitchedToIngame()");
		ShowMenu(UIState.idle);

		ingameHomeButton1.gameObject.active = true;
		ingameHomeButton2.gameObject.active = false;
		// Button2's texture depends on context: the in-game texture here, and the waiting-room
		// texture in the title and main-menu paths.
		ingameHomeButton2UITexture.mainTexture = homeButtonActiveTextureIngame;


		SetOpenModeMenuButtonEnabled(true);
	}
	
	public void OnSwitchToTitlescreen()
	{
		SetOpenModeMenuButtonEnabled(false);

		ShowMenu(UIState.idle);
		ingameHomeButton1.gameObject.active = false;
		ingameHomeButton2.gameObject.active = false;
		ingameHomeButton2UITexture.mainTexture = homeButtonActiveTextureWaitingRoom;
	}
	
	public void OnSwitchedToMainMenu()
	{
		Debug.Log("ControllerUI.OnSwitchedToMainMenu()");
		ShowMenu(UIState.idle);

		// Invoke looks the method up by its name string, so renaming
		// EnableHomeButtonOnSwitchToMainMenu silently stops the home button from appearing. The
		// button shows after one second.
		Invoke("EnableHomeButtonOnSwitchToMainMenu", 1f);
	}
	
	public void EnableHomeButtonOnSwitchToMainMenu()
	{

		ingameHomeButton1.gameObject.active = false;
		ingameHomeButton2.gameObject.active = true;
		ingameHomeButton2UITexture.mainTexture = homeButtonActiveTextureWaitingRoom;
	}

	public void SetOpenModeMenuButtonEnabled(bool shouldBe)
	{
		Debug.Log("SetOpenModeMenuButtonEnabled: shouldBe:" + shouldBe);

		if(shouldBe)
		{
			// While enabled, exactly one of the two buttons is visible: the fingers one when not
			// in toyMode, and the toys one in toyMode.
			openModeMenuButtonFingers.SetActive(!BRILELORManager.instance.toyMode);
			openModeMenuButtoToys.SetActive(BRILELORManager.instance.toyMode);
		}
		else
		{
			openModeMenuButtonFingers.SetActive(false);
			openModeMenuButtoToys.SetActive(false);
		}
	}

	public bool isInModeSelection
	{
		get 
		{ 
			bool response = false;
			
			// True when either the mode selection screen or the unlock screen is open. This stops
			// a second press from reopening the mode selection.
			if(ModeSelectionScreen.instance.open || UnlockScreen.instance.open)
			{
				response = true;
			}
			return response; 
		}
	}
	
	public void HandleOpenModeSelectionButtonPress() 
	{ 
		if(! isInModeSelection)
		{
			SetOpenModeMenuButtonEnabled(false);


			// A live waiting-room controller means the waiting room is loaded, so its
			// OnModeSelected becomes the callback. Otherwise the examination controller's callback
			// is used.
			if(WaitingRoomController.instance)
			{
				ModeSelectionScreen.instance.StartCoroutine(ModeSelectionScreen.instance.GoToScreen(WaitingRoomController.instance.OnModeSelected));
			}
			else
			{
				ModeSelectionScreen.instance.StartCoroutine(ModeSelectionScreen.instance.GoToScreen(ExaminationController.instance.OnModeSelected));
			}
		}
	}
	
	public void HandleIngameHomeButton1Press()
	{
		// Home takes two taps: the first only swaps button1 for button2, and only a tap on button2
		// leaves.
		ingameHomeButton1.gameObject.active = false;
		ingameHomeButton2.gameObject.active = true;
	}
	
	public void HandleIngameHomeButton2Press()
	{
		// In the waiting room, button2 returns to the title screen: the settings menu is
		// re-enabled, overlays are hidden and the waiting room does the switch. Otherwise the
		// visit is logged with the seconds since the level loaded (truncated to long), and the
		// examination returns to the waiting room.
		if(WaitingRoomController.instance != null)
		{
			ControllerUI.instance.SetSettingsMenuEnabled(true);

			ModeSelectionScreen.instance.Hide();
			CurtainController.instance.Show(false);
			ControllerUI.instance.OnSwitchToTitlescreen();
			WaitingRoomController.instance.SwitchBackToTitlescreen();

			if(UnlockScreen.instance != null)
			{
				UnlockScreen.instance.Hide();
			}
		}
		else
		{
			GASingleton.LogMenuEvent(DoctorGAConstants.ACT_LEAVE_PATIENT,  WaitingRoomController.labelPatient, (long)Time.timeSinceLevelLoad);

			ingameHomeButton1.gameObject.active = false;
			ingameHomeButton2.gameObject.active = false;
			ExaminationController.instance.TriggerSwitchToWaitingRoom();
		}
	}

	void SwitchBackToTitlescreen()
	{
		// Loads the scene at build index 2, so the scene order in the build settings decides which
		// scene opens.
		Application.LoadLevel(2);
	}
	
	public void HandleHomeButtonPress()
	{
		// Disables the pressed button's collider so it cannot fire again while the scene change is
		// pending.
		if(UIButton.current) UIButton.current.gameObject.GetComponent<Collider>().enabled = false;

		if(UserSettings.sfxEnabled == false)
		{
			SwitchBackToTitlescreen();
		}
		else
		{
			// With sound effects on, the scene change waits half a second. It is invoked by name,
			// so the method name must match the string.
			Invoke("SwitchBackToTitlescreen", 0.5f);
		}
	}
	
	public void SetSettingsMenuEnabled(bool targetValue) 
	{
		Debug.Log("§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§§SetSettingsMenuEna(), targetValue:" + targetValue);
		
		// Null-checked here, while SetHomeButtonEnabled uses homeButtonContainerGO without a
		// check.
		if(settingsMenuGO) settingsMenuGO.active = targetValue; 
	}
	
	public void SetHomeButtonEnabled(bool targetValue) 
	{
		Debug.Log("ControllerUI.instance.SetHomeButtonEnabled(" + targetValue + ")");
		homeButtonContainerGO.active = targetValue;
	}
	
	void Start()
	{
		ingameHomeButton1.gameObject.active = false;
		ingameHomeButton2.gameObject.active = false;
		if(informationOnRodsButtonPanel) informationOnRodsButtonPanel.active = false;
	}
	
	
	
	public void Reset()
	{
		// Reloads the current scene by its own build index.
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void ToggleRods()
	{
		BRILELORManager.instance.ToggleRods();
	}
	
	public void SetRodMode(bool withRods)
	{
		if(withRods)
		{
			SelectPlayingWithRods();
		}
		else
		{
			SelectPlayingWithoutRods();
		}
		
	}
	
	public void SelectPlayingWithRods()
	{
		Debug.Log("SelectPlayingWithRods()");
		
		// withRods becomes true either way; only an incomplete unlock also switches the UI to the
		// unlocking screen.
		if(UserSettings.rodModeUnlockingCompleted)
		{
			BRILELORManager.instance.withRods = true;
		}
		else
		{
			BRILELORManager.instance.withRods = true;
			ShowMenu(UIState.unlockingScreen);
		}
	}
	
	public void SelectPlayingWithoutRods()
	{
		BRILELORManager.instance.withRods = false;
		ShowMenu(UIState.idle);
	}
	
	public void OpenRentazaSite()
	{
		ControllerWebView.instance.Show(ConstantsUIPhase2.moreInfoURL,"","","");
	}
	
	
	
	
	//Handle numbers displayed in UI
	
	
	public void HandleNoRodsNumberSelectionLockedNumberPress()
	{
		if(informationOnRodsButtonPanel) informationOnRodsButtonPanel.active = true;
	}
	
	public static ControllerUI instance
	{
		get 
		{
			if(_instance == null)
			{
				// Looked up once and cached. If no ControllerUI exists, it returns null and
				// searches again on the next access.
				_instance = (ControllerUI)(UnityEngine.Object.FindObjectOfType(typeof(ControllerUI)));
				
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		
		// If the lazy lookup returns a different ControllerUI (for example, one kept from an
		// earlier scene), this copy removes itself. It removes its parent when it has one, so the
		// whole UI root goes with it.
		if (instance.gameObject != gameObject)
		{
			if(transform.parent == null)
				Destroy (gameObject);
			else
				Destroy (transform.parent.gameObject);
			
			return;
		}
		
		// Keeps the parent, if any, alive across scene loads so that the child UI survives with
		// it.
		if(transform.parent == null)
			DontDestroyOnLoad(this.gameObject);
		else
			DontDestroyOnLoad(transform.parent.gameObject);
		
		
		
		firstPlayRodsTargetPositions = new List<Vector3>();
		for(int i = 0; i < firstPlayRods.Length; i++)
		{
			if(firstPlayRods[i] != null)
				firstPlayRodsTargetPositions.Add(firstPlayRods[i].transform.localPosition);
		}
		
		reminderRodsTargetPositions = new List<Vector3>();
		for(int i = 0; i < reminderRods.Length; i++)
		{
			if(reminderRods[i] != null)
				reminderRodsTargetPositions.Add(reminderRods[i].transform.localPosition);
		}
		
		// Scene index 0 starts on the loading menu; every other scene starts idle.
		if(Application.loadedLevel == 0)
			ShowMenu(UIState.loadingMenu);
		else
			ShowMenu(UIState.idle);
	}
	
	void BounceInPlayButton()
	{
		Transform transformPlayButtonCircle = playButtonCircle.transform;
		
		// Both parts start at one tenth size and bounce up to full size in 0.5 s. The arrow then
		// gets the queued shrink-and-grow from BounceLowPlayButton.
		playButtonArrow.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		transformPlayButtonCircle.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		
		Hashtable parameters = new Hashtable();
		parameters.Add("scale", new Vector3(1f, 1f, 1f));
		parameters.Add("time", 0.5f);
		parameters.Add("easetype", iTween.EaseType.easeOutBounce);
		
		iTween.ScaleTo(playButtonCircle, parameters);
		iTween.ScaleTo(playButtonArrow, parameters);
		
		BounceLowPlayButton(0.5f);
	}
	
	/// <summary>
	/// Queues two arrow tweens: to 0.7 scale at startDelay, then back to 1 at startDelay + 0.5.
	/// From BounceInPlayButton (0.5) the arrow grows over 0–0.5 s, shrinks over 0.5–1.0 s and grows
	/// back over 1.0–1.5 s.
	/// </summary>
	void BounceLowPlayButton(float startDelay = 0)
	{
		Hashtable parameters = new Hashtable();

		parameters = new Hashtable();
		parameters.Add("scale", new Vector3(0.7f, 0.7f, 0.7f));
		parameters.Add("time", 0.5f);
		parameters.Add("easetype", iTween.EaseType.easeOutBounce);
		parameters.Add("delay", startDelay);
		iTween.ScaleTo(playButtonArrow, parameters);
		
		parameters = new Hashtable();
		parameters.Add("scale", new Vector3(1f, 1f, 1f));
		parameters.Add("time", 0.5f);
		parameters.Add("easetype", iTween.EaseType.easeOutBounce);
		parameters.Add("delay", startDelay + 0.5f);
		iTween.ScaleTo(playButtonArrow, parameters);
		
	}
	
	void CancelBounceInPlayButton()
	{
		// Null-checked because this also runs from OnDisable, when the buttons may already be
		// destroyed.
		if(playButtonCircle) iTween.Stop(playButtonCircle);
		if(playButtonArrow) iTween.Stop(playButtonArrow);
	}
	
	void OnDisable()
	{
		CancelBounceInPlayButton();
	}
	
	public void ShowPlayButtonClick()
	{
		// Reads the state through the static instance, so it reacts only while the title screen is
		// showing.
		if(ControllerUI.instance.currentUIState == UIState.titlescreen)
		{
			BounceLowPlayButton();
		}
	}
	
	//replay Rod instructions if no interaction after a few seconds
	void EnableRodReminderInstructions()
	{
		if(currentUIState == UIState.showingInstructionsWithRods)
		{
			// This panel is turned on here, five seconds after ShowMenu, because ShowMenu leaves
			// this state's panel untouched.
			chosenMenuInfo.mainPanelGO.active = true;
			
			for(int i = 0; i < reminderRods.Length; i++)
			{
				GameObject rod = reminderRods[i];
				
				iTween.Stop(rod);
				
				// Each rod is placed 500 units above its rest point with no rotation, then springs
				// down in 0.65 s. The delays are staggered at (i+1)*0.125 s, so rod 0 starts at
				// 0.125 s and rod 2 at 0.375 s.
				rod.transform.localPosition = new Vector3(reminderRodsTargetPositions[i].x, reminderRodsTargetPositions[i].y + 500, 0);
				rod.transform.localEulerAngles = new Vector3(0, 0, 0);
				iTween.MoveTo(rod, iTween.Hash("position", reminderRodsTargetPositions[i], "islocal", true, "time", 0.65f, "delay", (i+1) * 0.125f, "easeType", "spring"));
				
				if(reminderRodsUnityAnimation)
				{
					reminderRodsUnityAnimation.Play ();
				}
			}
		}
	}

	void EnableRodFirstPlayInstructions()
	{
		Debug.Log ("EnableRodFirstPlayInstructions()");
		if(currentUIState == UIState.showingInstructionsWithRodsFirstPlay)
		{
			chosenMenuInfo.mainPanelGO.active = true;
		}
	}
	
	public void ShowMenu(UIState newState, int subSection = 0)
	{
		CancelInvoke("ShakeReminderRodsAgain");

		// Hides the previous menu's child panels before anything else so they never stay visible
		// under the new menu.
		if(chosenMenuInfo != null)
		{
			if(chosenMenuInfo.childPanelGOStandardUI != null)
				chosenMenuInfo.childPanelGOStandardUI.active = false;

			if(chosenMenuInfo.childPanelGONewUI != null)
				chosenMenuInfo.childPanelGONewUI.active = false;
		}
		

		Debug.Log("ShowMenu(),newState:" + newState + ",subSection:" + subSection);
		
		//stop anim in case of switching UI screen
		if(currentUIState == UIState.showingInstructionsWithRodsFirstPlay)
		{
			for(int i = 0; i < firstPlayRods.Length; i++)
			{
				GameObject rod = firstPlayRods[i];
				
				iTween.Stop(rod);
			}
		}
		
		if(currentUIState == UIState.showingInstructionsWithRods)
		{	
			// Cancels the pending five-second reminder if the user leaves before it fires.
			CancelInvoke("EnableRodReminderInstructions");
			
			for(int i = 0; i < reminderRods.Length; i++)
			{
				GameObject rod = reminderRods[i];
				
				iTween.Stop(rod);
			}
		}
		else if(reminderRodsUnityAnimation)
		{	
			// The legacy Animation is stopped only when leaving a state other than
			// showingInstructionsWithRods.
			reminderRodsUnityAnimation.Stop();
		}
		
		currentUIState = newState;

		// Menus without a main panel are skipped. The matching menu is shown and every other one
		// is hidden. If several menus match, the last one becomes chosenMenuInfo; if none match,
		// chosenMenuInfo keeps its old value.
		for(int i = 0; i < UIMenusInfo.Count; i++)
		{	
			MenuInfo menu = UIMenusInfo[i];
			if(menu.mainPanelGO)
			{
				if(menu.uiState == currentUIState) //show selected menu
				{
					chosenMenuInfo = menu;

					// For the rod reminder state the panel is neither shown nor hidden here;
					// EnableRodReminderInstructions turns it on later.
					if(currentUIState != UIState.showingInstructionsWithRods)	//Mystique: to animate reminder rods
					{
						if(menu.mainPanelGO)	menu.mainPanelGO.active = true;
					}
				}
				else
				{
					menu.mainPanelGO.active = false; //hide others
				}
				
			}
			
		}
		
		if(currentUIState == UIState.showingInstructionsWithoutRods)
		{
			// Exactly one of the two no-rods panels is active, depending on the unlock flag.
			noRodsNumberSelectionGameNotUnlockedPanel.active = !UserSettings.noRodsModeFullyUnlocked;
			noRodsNumberSelectionGameUnlockedPanel.active = UserSettings.noRodsModeFullyUnlocked;
		}
		
		if(currentUIState == UIState.titlescreen)
		{
			BounceInPlayButton();
		}
		else
		{
			CancelBounceInPlayButton();
		}
		
		if(currentUIState == UIState.showingInstructionsWithRodsFirstPlay)
		{
			EnableRodFirstPlayInstructions();
		}
		
		if(currentUIState == UIState.showingInstructionsWithRods)
		{
			// Fires after five seconds unless another ShowMenu call cancels it first.
			Invoke("EnableRodReminderInstructions", 5);
		}
		
	}
	
	public void SkipCutscene()
	{
		ShowMenu(UIState.idle);
	}
	
}
