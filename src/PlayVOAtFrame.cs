/*
 * Plays voice-over clips when an AfterEffectAnimation reaches set frames, each clip at most once
 * per enable. OnEnable clears every alreadyPlayed flag so a re-enabled animation speaks its lines
 * again. Update then polls the current frame while voice-over is on.
 */
using UnityEngine;

public class PlayVOAtFrame : MonoBehaviour {
    private AudioManager audioManager;

    public bool hasSFXWhichShouldFadeOutWithAnim;

    public FrameSFXInfo[] sfxToPlay;

    public AfterEffectAnimation afterEffectAnimation;

    void Start()
    {
        if(!audioManager)
            audioManager = AudioManager.instance;

        if(!afterEffectAnimation) {
            afterEffectAnimation = GetComponent<AfterEffectAnimation>();
        }
    }

    void OnEnable()
    {
        if(!audioManager)
            audioManager = AudioManager.instance;

        if(!afterEffectAnimation) {
            afterEffectAnimation = GetComponent<AfterEffectAnimation>();
        }

        for(int i = 0; i < sfxToPlay.Length; i++) {
            sfxToPlay[i].alreadyPlayed = false;
        }
    }

	// Update is called once per frame
	void Update ()
    {
        if(!UserSettings.voiceOverEnabled) {
            return;
        }

        for(int i = 0; i < sfxToPlay.Length; i++) {
            // A clip fires only on an update whose current frame equals frameNr exactly, and only
            // once until the next OnEnable.
            if(!sfxToPlay[i].alreadyPlayed && afterEffectAnimation.currentFrame == sfxToPlay[i].frameNr) {
                Debug.Log("UserSettings.extendedStoryTellingVoiceOverEnabled:"+UserSettings.extendedStoryTellingVoiceOverEnabled);
                // An extended-storytelling clip is left unplayed while that setting is off, so it
                // can still fire if the setting turns on while its frame is showing.
                if(!sfxToPlay[i].isExtendedStorytellingVO || UserSettings.extendedStoryTellingVoiceOverEnabled) {
                    Debug.Log("playing VO:" + sfxToPlay[i].audioClip + ",targetVolume:" + sfxToPlay[i].targetVolume);
                    AudioLib.instance.PlayPatientVO(sfxToPlay[i].audioClip);
                    sfxToPlay[i].alreadyPlayed = true;
                }
            }
        }
    }
}
