/*
 * Offers a choice between a toy mode and a finger mode before gameplay, and writes the choice to
 * BRILELORManager.withRods. A caller opens the screen through GoToScreen with a callback, and
 * CallCallback runs that callback 0.65 s after a mode is picked. Choosing toys while the game is
 * locked hands control to UnlockScreen, which comes back to SelectToys on success or to Show on
 * abort.
 */
using UnityEngine;
using System.Collections;

public class ModeSelectionScreen : MonoBehaviour {

	static ModeSelectionScreen _instance;

	public SpriteRenderer bg;
	public GameObject panel;
	public GameObject buttonToys;
	public GameObject buttonFingers;

	public AudioClip playSnd;

	EventListener.VoidDelegate callback;

	[HideInInspector]
	public bool open;

	public static ModeSelectionScreen instance {
		get {
			// The screen is found in the scene on first use; the property stays null if no such
			// component exists.
			if (_instance == null) _instance = FindObjectOfType<ModeSelectionScreen>();
			return _instance;
		}
	}

	public IEnumerator GoToScreen(EventListener.VoidDelegate callback){
		this.callback = callback;
		Show();
		yield return null;
	}

	void Start () {
		Hide();

		EventListener.Get(buttonToys).onClick += SelectToys;
		EventListener.Get(buttonFingers).onClick += SelectFingers;

		if (SwitchPlayButton.instance != null) SwitchPlayButton.instance.OnChangedMode += OnSwitchPlayButtonChangedAsked;
	}

	void OnDestroy () {
		if( buttonToys != null )
			EventListener.Get(buttonToys).onClick -= SelectToys;
		if( buttonFingers!= null )
			EventListener.Get(buttonFingers).onClick -= SelectFingers;

		if (SwitchPlayButton.instance != null) SwitchPlayButton.instance.OnChangedMode -= OnSwitchPlayButtonChangedAsked;
	}

	void OnSwitchPlayButtonChangedAsked () {
		// Unity's == reports destroyed objects as null, so this check keeps the handler from
		// acting after the screen has been destroyed.
		if (this == null) return;//if stopped play somehow, avoid showing again
		SwitchPlayButton.HideInstance();
		ControllerSettingsPanel.HideInstance(true);
		Rentaza.CrossPromo.MoreAppsButtonView.PullInstance();
		// On unlock success, toy mode is selected and the waiting room is told. On abort, the
		// hidden switch button, settings panel and more-apps button are shown again.
		UnlockScreen.instance.GoToScreen(delegate {this.SelectToys(); WaitingRoomController.instance.OnModeSelected();}, this.ShowSwitchButtonBack);
	}

	void ShowSwitchButtonBack () {
		SwitchPlayButton.ShowInstance();
		ControllerSettingsPanel.ShowInstance(true);
		Rentaza.CrossPromo.MoreAppsButtonView.PushInstanceFromExternal();
	}
	
	public void Hide() {
		iTween.Stop(bg.gameObject);
		iTween.Stop(panel);
		bg.color = new Color(255, 255, 255, 0.0125f);
		open = false;
		// Deactivating every direct child also stops the buttons from receiving clicks until Show
		// runs.
		foreach (Transform child in transform) {
			child.gameObject.SetActive(false);
		}
	}
	
	void Show() {
		open = true;
		Debug.Log("ModeSelectionScreen.Show()");
		foreach (Transform child in transform) {
			child.gameObject.SetActive(true);
		}
		// The scroll-in animation runs only while the curtain is showing; otherwise the background
		// gets its final alpha of 0.4 at once.
		if (CurtainController.instance != null && CurtainController.instance.isShowing)
			ScrollIn();
		else
			bg.color = new Color(255, 255, 255, 0.4f);
	}

	void ScrollIn () {
		bg.gameObject.GetOrAddComponent<AlphaTweenable>().TweenAlphaFrom(0.1555f, 0.4f, 0.8f, 2f, iTween.EaseType.linear);
		// The panel starts 12 units below its place and tweens up to the origin.
		panel.transform.localPosition = new Vector3(0f, -12f, 0f);
		panel.GetOrAddComponent<PositionTweenable>().TweenXYPosition(new Vector2(0f, 0f), 1f, 2f, iTween.EaseType.easeOutQuad);
	}

	public void SelectToys () {
		if (this == null) return;//if stopped play somehow, avoid showing again
		AudioManager.instance.source.PlayOneShotControlled(playSnd);
		if (BRILELORManager.instance.unlocked) {
			GASingleton.LogMenuEvent(GAConstants.ACT_CHOOSE_TOY_MODE_UNLOCKED, string.Empty);
			BRILELORManager.instance.withRods = true;
			Hide();
			UnlockScreen.instance.Hide();
			// Invoke finds the method by its name string, so renaming CallCallback breaks this
			// delayed call.
			Invoke("CallCallback", 0.65f);
			SwitchPlayButton.playModeSelected = true;
		} else {
			GASingleton.LogMenuEvent(GAConstants.ACT_CHOOSE_TOY_MODE_LOCKED, string.Empty);
			Hide();
			// Success re-enters SelectToys, which then takes the unlocked branch because Congrats
			// has set the flag; abort reopens this screen.
			UnlockScreen.instance.GoToScreen(SelectToys, Show);
		}
	}

	void SelectFingers () {
		AudioManager.instance.source.PlayOneShotControlled(playSnd);
		if (StoreSelection.store == StoreSelection.Store.ChineseStore) {
			// In the Chinese store, finger mode goes through ChineseIAP, which is given
			// ValidateFingers to continue with.
			MonoSingleton<ChineseIAP>.instance.Show(ValidateFingers);
		} else {
			ValidateFingers();
		}
	}

	void ValidateFingers () {
		GASingleton.LogMenuEvent(GAConstants.ACT_CHOOSE_FINGER_MODE, string.Empty);
		BRILELORManager.instance.withRods = false;
		Hide();
		Invoke("CallCallback", 0.65f);
		SwitchPlayButton.playModeSelected = true;
	}

	void CallCallback () {
		// The callback is stored by GoToScreen; with no prior GoToScreen, nothing is called.
		if (callback != null)
			callback();
	}

	void HideButtons (bool toysFirst) {
		iTween.ScaleTo (buttonToys, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeInBack, "delay", toysFirst ? 0f : 0.2f));
		iTween.ScaleTo (buttonFingers, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeInBack, "delay", toysFirst ? 0.2f : 0f));
	}
}
