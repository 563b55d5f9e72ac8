/*
 * Enables or disables its AudioSource by whether AudioSourceTypeUtils.IsPlayable allows its
 * audioType. It checks once in Awake and again whenever any of four user-setting events fires.
 * OnDestroy removes the same handlers so the static events stop referring to a destroyed
 * component.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioSourceType : MonoBehaviour {

	public AudioType audioType;

	void Awake(){
		UpdateSource();
		UserSettings.OnMusicStateChanged += UpdateSource;
        UserSettings.OnSoundsStateChanged += UpdateSource;
        UserSettings.OnExtendedStoryTellingStateChanged += UpdateSource;
        UserSettings.OnVoiceOverStateChanged += UpdateSource;
	}

	void OnDestroy(){
		UserSettings.OnMusicStateChanged -= UpdateSource;
        UserSettings.OnSoundsStateChanged -= UpdateSource;
        UserSettings.OnExtendedStoryTellingStateChanged -= UpdateSource;
        UserSettings.OnVoiceOverStateChanged -= UpdateSource;
    }

	void UpdateSource(){
		bool enabled = AudioSourceTypeUtils.IsPlayable(audioType);
        Debug.Log(name + " " + enabled);
		GetComponent<AudioSource>().enabled = enabled;
	}

}
