/*
 * Shows an optional logo for 1.5 seconds, then plays an intro animation with music, while the next
 * scene in build order loads in the background with activation held back. The scene changes in one
 * of two ways: after the animation's completion event, with 1.5 s plus 1 s of delay, or 1 s after
 * a tap once a minimum wait has passed. TriggerNextScene lets only the first of these paths
 * schedule SwitchScene, which simply lets the preloaded scene activate.
 */
using UnityEngine;
using UnionAssets.FLE;

public class IntroSceneController : MonoBehaviour
{
    public AfterEffectAnimation afterEffectAnimation;
    /// <summary>
    /// Set once by TriggerNextScene, so a later tap or the animation event cannot schedule a second
    /// switch; Update also stops reading taps once it is set.
    /// </summary>
    bool alreadyTriggeredLevelSwitch = false;

    /// <summary>
    /// Time at Start, so Update ignores taps during the first 1 or 2.5 seconds of the scene.
    /// </summary>
    private float offsetTime = 0;

    public AudioSource audioSource;
    public GameObject rentazaLogo;

    private AsyncOperation asyncOp;

    void Start()
    {
        bool sfxEnabled = UserSettings.sfxEnabled;
        bool voEnabled = UserSettings.voiceOverEnabled;
        bool extendedVOEnabled = UserSettings.extendedStoryTellingVoiceOverEnabled;

		Application.backgroundLoadingPriority = ThreadPriority.Low;

        offsetTime = Time.time;

        afterEffectAnimation.addEventListener("animation_complete", OnAnimationCompleted);

        afterEffectAnimation.gameObject.SetActive(false);

        if (GASingleton.instance != null)
        {
            GASingleton.instance.LogScreen("RentazaIntroScene");
        }

        asyncOp = Application.LoadLevelAsync(Application.loadedLevel + 1);
        asyncOp.priority = 0;
        // With activation off, the loaded scene cannot replace this one until SwitchScene sets the
        // flag back to true.
        asyncOp.allowSceneActivation = false;

        if (rentazaLogo)
        {
            Invoke("HideLogoAndPlayIntro", 1.5f);
        }
        else
        {
            HideLogoAndPlayIntro();
        }
    }

    void HideLogoAndPlayIntro()
    {
        if (rentazaLogo)
        {
            rentazaLogo.active = false;
        }
    
        afterEffectAnimation.gameObject.SetActive(true);
        afterEffectAnimation.Play(false);
      
        Invoke("PlayMusic", 0);
    }

    void PlayMusic()
    {
        // Music is gated on the sound-effects setting, not on the voice-over settings.
        if (UserSettings.sfxEnabled)
            audioSource.Play();
    } 

    void OnAnimationCompleted()
    {
        // From the end of the animation to activation takes 2.5 s in total: 1.5 s here plus the
        // default 1 s delay inside TriggerNextScene.
        Invoke("TriggerNextSceneOnceSoundHasEnded", 1.5f);
    }

    void TriggerNextSceneOnceSoundHasEnded()
    {
        TriggerNextScene(1);
    }

    void TriggerNextScene(float delay = 1)
    {
        if (alreadyTriggeredLevelSwitch)
            return;

        alreadyTriggeredLevelSwitch = true;

        Invoke("SwitchScene", delay);
    }

    void SwitchScene()
    {
        asyncOp.allowSceneActivation = true;
    }

    void Update()
    {
        if (!alreadyTriggeredLevelSwitch)
        {
        
            float minDelayAllowingTaps =1f;

			// systemMemorySize is in megabytes, so devices reporting under 1000 MB must wait 2.5 s
			// instead of 1 s before a tap can skip.
			if (SystemInfo.systemMemorySize < 1000)
				minDelayAllowingTaps = 2.5f;

            if ((Time.time > offsetTime + minDelayAllowingTaps) && Input.GetMouseButtonDown(0))
            {
                // The pending logo hide is cancelled so the intro cannot start playing after the
                // skip.
                CancelInvoke("HideLogoAndPlayIntro");
                afterEffectAnimation.Stop();
                audioSource.Stop();
                TriggerNextScene(1f);
            }
        }
    }

}
