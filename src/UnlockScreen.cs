/*
 * Unlocks the toy mode by asking the player to place rods 3, 2 and 1 on the screen in turn.
 * waitingFor holds the expected rod, and its setter drives the prompts, the sounds and the
 * detection manager's expectation. HandleRodsDetected counts it down on each correct single rod
 * and jumps to 4, the mistake state, otherwise. Reaching 0 runs Congrats, which marks the game
 * unlocked and makes a tap anywhere call the success callback; the back button calls the abort
 * callback instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rentaza;

[RequireComponent(typeof(AudioSource))]
public class UnlockScreen : MonoBehaviour {
	public delegate void OnGameUnlockedHandler();
	public static OnGameUnlockedHandler OnGameUnlocked;
	public delegate void OnGoBackHandler();
	public AlphaTweenable unlock;
	public AlphaTweenable unlocked;
	public AlphaTweenable rod1;
	public AlphaTweenable rod2;
	public AlphaTweenable rod3;
	public GameObject restart;
	public GameObject info;
	public GameObject back;
	public GameObject wholeScreen;
	public GameObject rope;

	public AlphaTweenable bottom;

	public AudioClip soundRod1;
	public AudioClip soundRod2;
	public AudioClip soundRod3;
	public AudioClip soundRodMistake;
	public AudioClip soundPlay;
	public GameObject settings;

	bool stillOnScreen;

	public OnGoBackHandler OnGoBack;

	private static UnlockScreen _instance;
	public BRILELORManager alternativeDetectionManager;

	EventListener.VoidDelegate successCallback;
	EventListener.VoidDelegate abortCallback;

	[HideInInspector]
	public bool open;
	/// <summary>
	/// The unlocked flag is stored on BRILELORManager through gameUnlocked.
	/// </summary>
	static readonly string GAME_UNLOCKED_KEY = "GAME_UNLOCKED";

	/// <summary>
	/// float.MaxValue means no reconnect is scheduled; Restart sets a real-time deadline that
	/// Update checks.
	/// </summary>
	float reconnectAfterTime = float.MaxValue;

	/// <summary>
	/// 3 to 1 is the expected rod, 0 means unlocked, 4 means a mistake, and -1 is the value before
	/// the first GoToScreen.
	/// </summary>
	int _waitingFor = -1;
	
	/// <summary>
	/// Holds the last DPI value reported for each toy number while that toy was expected; Congrats
	/// hands all the values to BRILELORUtils.
	/// </summary>
	Dictionary<int, float> dpiForToys = new Dictionary<int, float>();

	public static UnlockScreen instance {
		get {
			if (_instance == null) _instance = FindObjectOfType<UnlockScreen>();
			return _instance;
		}
	}
	
	public static bool gameUnlocked { get { return BRILELORManager.instance.unlocked; } set {
			BRILELORManager.instance.unlocked = value;
		} }
	
	int waitingFor {
		get { return _waitingFor; }
		set {
			// Expecting a rod sets stillOnScreen, so detections are ignored until Update sees no
			// touches, that is, until the previous rod has been lifted.
			if (value == 1 || value == 2 || value == 3)
				stillOnScreen = true;
			_waitingFor = value;
			PlayRodSound(value);
			SetActive(rod1, value == 1);
			SetActive(rod2, value == 2);
			SetActive(rod3, value == 3);
			restart.SetActive(value == 4);
			if (value == 0) Congrats();
			// Only 1 to 3 are real toys, so 0, 4 and -1 are passed as -1. The lambda captures
			// value, so each DPI report is stored under the toy it was made for.
			alternativeDetectionManager.ExpectToy(value <= 0 || value > 3 ? -1 : value, (deviceLastResolutionSeenByToy) => RecordDPIUsed(deviceLastResolutionSeenByToy, value));
		}
	}
	
	private void RecordDPIUsed(float dpiUsed, int toy){
		// A later report for the same toy, for example after a Restart, overwrites the earlier
		// one.
		if(!dpiForToys.ContainsKey(toy)){
			dpiForToys.Add(toy, dpiUsed);
		}
		else{
			dpiForToys[toy] = dpiUsed;
		}
	}

	private void PlayRodSound (int value) {
		switch (value) {
		case 2:	componentSource.PlayOneShotControlled(soundRod3, AudioType.ToBePlayedAnyway); break;
		case 1: componentSource.PlayOneShotControlled(soundRod2, AudioType.ToBePlayedAnyway); break;
		case 0: componentSource.PlayOneShotControlled(soundRod1, AudioType.ToBePlayedAnyway); break;
		case 4: componentSource.PlayOneShotControlled(soundRodMistake, AudioType.ToBePlayedAnyway); break;
		}
	}

	AudioSource componentSource {
		get {
			return GetComponent<AudioSource>();
		}
	}

	public void SetActive(AlphaTweenable o, bool enable){
		// Running tweens are stopped first so that a new fade does not compete with one still in
		// progress.
		iTween.Stop(o.gameObject);
		if (enable) {
			o.TweenAlpha(1f, 0.4f);
		} else {
			o.TweenAlpha(0f, 0.3f);
		}
	}

	void Start () {
		Hide();
	}

	public void Hide() {
		Unsubscribe();
		open = false;
		foreach (Transform child in transform) {
			child.gameObject.SetActive(false);
		}
	}
	
	void Show() {
		open = true;
		foreach (Transform child in transform) {
			child.gameObject.SetActive(true);
		}
	}

	public void GoToScreen (EventListener.VoidDelegate successCallback, EventListener.VoidDelegate abortCallback)
	{
		this.successCallback = successCallback;
		this.abortCallback = abortCallback;
		// Shows the screen's controls, then the lock image.
		Show();
		unlock.gameObject.SetActive(true);
		unlocked.gameObject.SetActive(false);
		// The countdown starts at rod 3; the setter also fades in the rod 3 prompt and informs the
		// detection manager.
		waitingFor = 3;
		EventListener.Get(info).onClick += Info;
		EventListener.Get(back).onClick += GoBack;
		EventListener.Get(restart).onClick += Restart;
		alternativeDetectionManager.OnRodsDetected += HandleRodsDetected;
		// For the ChineseGooglePlay store, the back button is hidden, so this screen offers no
		// abort path there.
		if (StoreSelection.store == StoreSelection.Store.ChineseGooglePlay) back.SetActive(false);
	}

	void Unsubscribe () {
		EventListener.Get(info).onClick -= Info;
		EventListener.Get(back).onClick -= GoBack;
		EventListener.Get(restart).onClick -= Restart;
		alternativeDetectionManager.OnRodsDetected -= HandleRodsDetected;
	}

	private void HandleRodsDetected (List<BRILELORFoundRod> foundRods)
	{
		// Detections are ignored until the previous rod is lifted; see the waitingFor setter.
		if (stillOnScreen) return;
		// Only exactly one rod whose number equals the expected one counts. For example, when
		// expecting 3, seeing rod 3 moves to 2, while a wrong rod or two rods at once moves to 4.
		if (foundRods != null && foundRods.Count == 1 && foundRods[0].rod.number == waitingFor) {
			waitingFor--;
		} else {
			waitingFor = 4;
			// After a mistake the handler is detached, so further touches cannot change the state
			// until Restart.
			alternativeDetectionManager.OnRodsDetected -= HandleRodsDetected;
		}
	}

	private void UpdateDPI(){
		
		float[] allDPIs = dpiForToys.Values.ToArray();
		BRILELORUtils.UpdateDPIFromUnlockInfo(allDPIs);
    }
	
	void Congrats () {
		UpdateDPI();
		GASingleton.LogMenuEvent(GAConstants.ACT_UNLOCK_TOYS, string.Empty);
		Unsubscribe();
		rod3.gameObject.SetActive(false);
		rod2.gameObject.SetActive(false);
		restart.gameObject.SetActive(false);
		info.gameObject.SetActive(false);
		unlock.TweenAlpha(0f, 0.5f);
		unlocked.gameObject.SetActive(true);
		// Alpha is set to 0 before tweening so the fade-in starts from fully transparent.
		unlocked.UpdateAlpha(0f);
		unlocked.TweenAlpha(1f, 0.5f);
		// The flag is set before the tap handler is attached, so a success callback that re-enters
		// ModeSelectionScreen.SelectToys sees the game as unlocked.
		gameUnlocked = true;
		// From here, tapping anywhere on the screen calls the success callback.
		EventListener.Get(wholeScreen).onClick += successCallback;
	}

	public void GoBack () {
		GASingleton.LogMenuEvent(GAConstants.ACT_GIVE_UP_UNLOCK, string.Empty);
		componentSource.PlayOneShotControlled(soundPlay);
		Unsubscribe();
		Hide();
		if (abortCallback != null) abortCallback();
	}

	IEnumerator GoBackCoroutine () {
		Vector3 initRopePos = rope.transform.position;
		componentSource.PlayOneShotControlled(soundPlay);
		iTween.MoveBy(rope, iTween.Hash("y", 6f, "time", 0.3f , "easetype", iTween.EaseType.easeInBack));
		float fadeOutTime = 1f;
		unlocked.TweenAlpha(0f, fadeOutTime, 0f, iTween.EaseType.linear);
		bottom.TweenAlpha(0f, fadeOutTime, 0f, iTween.EaseType.linear);
		yield return new WaitForSeconds(fadeOutTime - 0.2f);
		if (OnGoBack != null) OnGoBack();
		yield return new WaitForSeconds(0.2f);
		rope.transform.position = initRopePos;
	}

	void Restart () {
		// The Restart button is shown only in state 4, after the detection handler was detached;
		// Update reattaches the handler through Reconnect 0.61 s of real time later.
		waitingFor = 3;
		reconnectAfterTime = Time.realtimeSinceStartup + 0.61f;
	}

	void Reconnect () {
		alternativeDetectionManager.OnRodsDetected += HandleRodsDetected;
		reconnectAfterTime = float.MaxValue;
	}

	void Info () {
		// Without internet, a localized popup is shown instead of the info page; otherwise the
		// page opens only after the parent gate is passed.
		if (!InternetReachabilityChecker.instance.isInternetReachable) {
			MonoSingleton<ControllerPopup>.instance.Show(Localization.Get("InternetConnectionRequired"), true, 2f);
			return;
		}
		ParentGateController.instance.ShowParentGate(this.OnParentGateAnswered);
	}

	void OnParentGateAnswered(bool wasSuccessful)
	{
		if (wasSuccessful)
		{
			ControllerWebView.instance.Show(RentazaConstants.instance.moreInfoURL, "", "", "");
		}
	}
		
	void Update () {
		if(stillOnScreen && Input.touchCount == 0){
			stillOnScreen = false;
		}
		// realtimeSinceStartup ignores time scale, so the delay still runs out while the game is
		// paused.
		if (Time.realtimeSinceStartup > reconnectAfterTime) Reconnect();
	}
}
