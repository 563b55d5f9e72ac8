/*
 * Toggle that shows the on or off object to match
 * UserSettings.extendedStoryTellingVoiceOverEnabled; each click flips that setting and restarts
 * the settings panel's auto-close timer.
 */
using UnityEngine;

public class InGameMusicButton : MonoBehaviour {
	
	public GameObject on;
	public GameObject off;
	
	private bool _state;

	public InGameSettingsButton settingsButton;

	bool state {
		get {return _state;}
		set {
			on.SetActive(value);
			off.SetActive(!value);
			UserSettings.extendedStoryTellingVoiceOverEnabled = value;
			_state = value;
		}
	}
	
	void Start () {
		state = UserSettings.extendedStoryTellingVoiceOverEnabled;
	}
	
	void OnClick() {
		state = !state;
		settingsButton.ReinitTimer();
	}
	void OnPress(bool isPressed){
		InputManager.inputEnabled = !isPressed;
	}
}
