/*
 * Resets saved progress by deleting every PlayerPrefs key while keeping four settings (sound
 * effects, voice-over, extended voice-over and rod-mode unlocking): their values are read into
 * locals first and written back after the wipe.
 */
using UnityEngine.UI;
using UnityEngine;

public class DifficultyController : MonoBehaviour {

	public void HandleButtonPressResetDifficulty () {
		bool sfxEnabled = UserSettings.sfxEnabled;
		bool voiceOverEnabled = UserSettings.voiceOverEnabled;
		bool extendedStoryTellingVoiceOverEnabled = UserSettings.extendedStoryTellingVoiceOverEnabled;
		bool rodModeUnlockingCompleted = UserSettings.rodModeUnlockingCompleted;
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.Save ();
		UserSettings.sfxEnabled = sfxEnabled;
		UserSettings.voiceOverEnabled = voiceOverEnabled;
		UserSettings.extendedStoryTellingVoiceOverEnabled = extendedStoryTellingVoiceOverEnabled;
		UserSettings.rodModeUnlockingCompleted = rodModeUnlockingCompleted;
	}
}
