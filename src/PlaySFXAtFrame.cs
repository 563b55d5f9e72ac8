/*
 * Plays clips at set frames of an AfterEffectAnimation on the same object. OnEnable resets each
 * entry's played flag. While voice-overs are enabled in user settings, Update plays each unplayed
 * entry through AudioLib once the animation's current frame equals its frame number.
 */
using System;
using UnityEngine;
using CnControls;
using UnityEngine.UI;
using DG.Tweening;

public class PlaySFXAtFrame : MonoBehaviour
{
    private AudioManager audioManager;
    public bool hasSFXWhichShouldFadeOutWithAnim;
    public FrameSFXInfo[] sfxToPlay;
    public AfterEffectAnimation afterEffectAnimation;
	
	void Start () {
	    if (!audioManager) {
	        audioManager = AudioManager.instance;
	    }
        if (!afterEffectAnimation) {
            afterEffectAnimation = this.GetComponent<AfterEffectAnimation>();
        }
    }

    void OnEnable () {
        if (!audioManager) {
            audioManager = AudioManager.instance;
        }
        if (!afterEffectAnimation) {
            afterEffectAnimation = this.GetComponent<AfterEffectAnimation>();
        }
        // Resetting the flags here lets every clip play again each time the object is re-enabled.
        for (int i = 0; i < sfxToPlay.Length; i++) {
            sfxToPlay [i].alreadyPlayed = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!UserSettings.voiceOverEnabled)
        {
            return;
        }

        for (int i = 0; i < sfxToPlay.Length; i++) {
            if (sfxToPlay [i].alreadyPlayed == false) {
                // Matching uses exact equality, so an entry fires only on an Update where
                // currentFrame equals frameNr.
                if (afterEffectAnimation.currentFrame == sfxToPlay[i].frameNr) {
                    
                    Debug.Log("UserSettings.extendedStoryTellingVoiceOverEnabled:"+UserSettings.extendedStoryTellingVoiceOverEnabled);
                    
                    //if the SFX is extendedstoryTelling VO, only play it if extendedStoryTelling is turned on
                    if (sfxToPlay [i].isExtendedStorytellingVO == false || UserSettings.extendedStoryTellingVoiceOverEnabled == true) {
                        // An extended storytelling entry that is skipped stays unplayed, so it can
                        // still play if the setting turns on while its frame is current.
                        Debug.Log("playing SFX:"+sfxToPlay[i].audioClip+",targetVolume:"+sfxToPlay[i].targetVolume);
                        AudioLib.instance.PlaySFX (sfxToPlay [i].audioClip,false);
                        sfxToPlay [i].alreadyPlayed = true;
                }
            }
            }
        }
    }
}

[Serializable]
public class FrameSFXInfo {
    public int frameNr;
    public AudioClip audioClip;
    public float targetVolume = 1f;
    public bool loop;
    public bool isExtendedStorytellingVO;
    [HideInInspector]
    public bool alreadyPlayed;
}
