/*
 * Holds shared input state for the game: a static inputEnabled flag that buttons clear while
 * pressed, the current game type with a change event, and a vowel-trigger event. Start subscribes
 * to BRILELORManager's rod detection and forces the WORLD type so that listeners receive the first
 * value; OnDestroy unsubscribes. Update watches single touches outside WORLD and calls LeaveGame
 * after a touch on the Submarine layer or a requested disengagement.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager : MonoBehaviour
{
	// ENUMS AND STATIC VARS
	public enum eINPUTSTATE
	{
		AWAKE,
		SLEEP
	}
	public enum eGAMETYPE
	{
		WORLD,
		DOOR,
		OCTOPUS,
		VACCUUM,
		TAP_MODE,
	}
    
    private static InputManager _instance;    
    public static bool inputEnabled = true;
    public static InputManager instance
    {
        get {
            // Lazily finds the first InputManager in the scene and caches it; the result stays
            // null if none exists.
            if (null == _instance)
            {
                _instance = GameObject.FindObjectOfType<InputManager>();
            }
            return _instance;
        }
    }
	const float EXIT_GAME_TIME = 0.1f;

    // ATTRIBUTES
	public float fExitGameCounter;

    // SOUNDS
    public AudioClip sndLeaveGame;

    // INPUT STUFF
	public delegate void OnGameStateChangedHandler(eGAMETYPE gameState);
	public delegate void OnVowelTriggeredHandler(VowelsConstants.VowelToy vowel);
	
	public OnGameStateChangedHandler OnGameStateChanged;
	public OnVowelTriggeredHandler OnVowelTriggered;
	public eINPUTSTATE eInputState;
	
	public eGAMETYPE _eGameType;
	public eGAMETYPE eGameType
	{ 
		get { return _eGameType;}
		private set {
			_eGameType = value;
			if(OnGameStateChanged != null)
				OnGameStateChanged(value);
		}
	}
	public void SetGameType(eGAMETYPE gameType, bool forced = false)
	{
		// Setting the same type again is skipped, so OnGameStateChanged fires only on real changes
		// unless forced is true.
		if(_eGameType==gameType && !forced)
			return;
		eGameType = gameType;
	}	
	
	// COMPUTATION STUFF
	public Vector3 v3Dir;
	public Vector3 v3DirNormalized;
	public float fMag;
	
	// CACHED STUFF
	private Camera _gameCam;
	private Camera gameCam
	{
		get
		{
			if(_gameCam == null)
				_gameCam = Camera.main;
			return _gameCam;
		}
	}

	public void Sleep()
	{
		// A null check is done here because BRILELORManager may already be destroyed when OnDestroy
		// calls Sleep.
		if(BRILELORManager.instance != null)
			BRILELORManager.instance.OnRodsDetected -= HandleOnRodsDetected;
		
		eInputState = eINPUTSTATE.SLEEP;
	}
	
	public void WakeUp()
	{
		BRILELORManager.instance.OnRodsDetected += HandleOnRodsDetected;
		eInputState = eINPUTSTATE.AWAKE;
	}
	// Use this for initialization
	void Start ()
	{
        WakeUp();
		SetGameType(eGAMETYPE.WORLD,true);
		fExitGameCounter = 0.0f;
		Application.targetFrameRate = 60;
	}
	
	void OnDestroy()
	{
		Sleep();
	}
	
	bool IsTouchOnSubmarine()
	{
		Ray ray = gameCam.ScreenPointToRay( Input.mousePosition ) ;
		RaycastHit hit ;
		// Casts up to 10000 units against the Submarine layer only; the mask is 1 shifted left by
		// that layer's index.
		if( Physics.Raycast( ray , out hit , 10000 , 1 << LayerMask.NameToLayer( "Submarine" ) ) ) {
			return true;
		}
		return false;
	}

	void LeaveGame()
	{
		Debug.Log("leaveGame");
	}

	bool disengagementAsked = false;

	// Update is called once per frame
	void Update ()
	{
		// While input is disabled, the first mouse-button release re-enables it, and the rest of
		// that frame is skipped.
		if(!inputEnabled){
			if(Input.GetMouseButtonUp(0)){
				inputEnabled = true;
			}
			return;
		}
		// With disengagementAsked and no touch down, disengagementAsked is read first so
		// Input.touches[0] is never read, and the game is left.
		if(Input.touchCount == 1 || disengagementAsked)
		{
			if(disengagementAsked
			   || Input.touches[0].phase == TouchPhase.Began
			   || Input.touches[0].phase == TouchPhase.Stationary
			   || Input.touches[0].phase == TouchPhase.Moved)
			{
				if(eGameType != eGAMETYPE.WORLD)
				{
					// We check if we touched the submarine
					// If not, it is time to leave the game (electric door UX)
					if(disengagementAsked
							|| Input.touches[0].phase == TouchPhase.Began && IsTouchOnSubmarine()
							|| (fExitGameCounter>0f))
					{
						// The counter starts on a Began touch that hits the submarine and keeps
						// running on later frames. LeaveGame is called once it reaches
						// EXIT_GAME_TIME (0.1 s) with the touch off the submarine, or whenever
						// disengagement was asked.
						fExitGameCounter += Time.deltaTime;
						if(fExitGameCounter >= EXIT_GAME_TIME && !IsTouchOnSubmarine() 
							|| disengagementAsked)
						{
							LeaveGame();
						}
					}
				} 
			}
			if(Input.touchCount > 0 && Input.touches[0].phase  == TouchPhase.Ended)
			{
				// Ending the touch resets the counter, so a later touch must hit the submarine
				// again to restart it.
				fExitGameCounter = 0.0f;
			}
		}
	}

	public void TriggerVowel(VowelsConstants.VowelToy eVowelToy)
	{
		// The default rod center is the world point 10 units in front of the main camera at the
		// screen centre.
		Vector3 v3RodCenter = Camera.main.ScreenToWorldPoint(new Vector3(
			Camera.main.pixelWidth * 0.5f,
			Camera.main.pixelHeight * 0.5f,
			10
		));
		TriggerVowel(eVowelToy,v3RodCenter);
	}
	
	public void TriggerVowel(VowelsConstants.VowelToy eVowelToy, Vector3 v3RodCenter)
	{

		Debug.Log("triggervowel()");
		if(OnVowelTriggered != null)
			OnVowelTriggered(eVowelToy);
	}
	
	void HandleOnRodsDetected (List<BRILELORFoundRod> foundRods)
	{
		Debug.Log("HandleOnRodsDetected()");
	}

	public void AskDisengagement()
	{
		disengagementAsked = true;
	}
}
