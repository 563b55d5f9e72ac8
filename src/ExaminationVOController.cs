/*
 * Plays the spoken prompts for the chosen examination. Init selects the examination by
 * GameSettings.examinationIndex and schedules a random intro clip. PlayVO strips markup characters
 * from a word, looks it up in that examination's word list and plays its clip half a second later.
 * PlayExtroVO plays a random closing clip, moves the tray out and returns how long to wait. Init
 * must run before any other method, because currentExamination and examinationWordVOs are only set
 * there. The last word looked up is kept so RepeatVO can replay it at once through
 * AudioManager.instance.source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ExaminationVOController : MonoBehaviour
{
    //vars
    public  List<Examination> examinations;

    private Examination              currentExamination;

    private List<ExaminationWordVOInfo> examinationWordVOs;

    protected static           ExaminationVOController _instance;
    /// <summary>
    /// Every PlayVO call sets this, including to null when the word is not found, and in that case
    /// RepeatVO does nothing.
    /// </summary>
    private                    ExaminationWordVOInfo   lastPlayedExaminationWordVOInfo;

    private Examination _targetExamination;

    public Examination targetExamination
    {
        get
        {
            return _targetExamination;
        }
        set
        {
            _targetExamination = value;
        }
    }

    /// <summary>
    /// Finds the scene's instance on first access and caches it. If there is none it logs a warning
    /// and returns null, so callers get null rather than an error.
    /// </summary>
    public static ExaminationVOController instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType(typeof(ExaminationVOController)) as ExaminationVOController;
                if (_instance == null)
                {
                    Debug.Log("Warning: there should always be an instance of ExaminationVOController in the scene.");
                }
            }
            return _instance;
        }
    }

    public void Init()
    {
        currentExamination = examinations[GameSettings.examinationIndex];
        examinationWordVOs = currentExamination.ExaminationWordVOs;

        // Invoke calls the method by its name, so PlayIntroVO must keep that name.
        Invoke("PlayIntroVO", 0.125f);
    }

    public void PlayIntroVO()
    {
        int index   = Random.Range(0, currentExamination.introVOs.Count);
        AudioClip clip = currentExamination.introVOs[index];
        AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source, clip);
    }

    public float PlayExtroVO()
    {
        // Stays 0 when the clip is missing or voice-over is off, so callers can skip waiting.
        // Otherwise it is the clip length, for example 2.4 for a 2.4 second clip.
        float clipDuration = 0;

        //get random Extro VO
        int index = Random.Range(0, currentExamination.extroVOs.Count);
        AudioClip clip = currentExamination.extroVOs[index];
        if(clip != null && UserSettings.voiceOverEnabled)
        {
            clipDuration = clip.length;
        }

        ExaminationController.instance.MoveTrayOut(1f);
       
       AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source,clip);
        
        return (clipDuration);
    }

    public void RepeatVO()
    {
        if(lastPlayedExaminationWordVOInfo != null)
        {
            // Cancels a prompt that is still in its half-second wait, so the word is not heard
            // twice. Stopping by name works because PlayVO starts PlayVODelayed by its string
            // name.
            StopCoroutine("PlayVODelayed");

            AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source,lastPlayedExaminationWordVOInfo.targetClip);
        }
    }

    public void PlayCompletedWordVO()
    {
        AudioManager.instance.source.Stop();

        // The completed word is always taken from the first entry of the examination's word list.
        string completedWord = currentExamination.ExaminationWordVOs[0].targetWord;
        PlayVO(completedWord);
    }

    public void PlayVO(string targetText)
    {
        // Removes _ { } | and ~ so that a marked-up word such as c{a}t matches the plain entry
        // cat.
        string cleanedWord = targetText.Replace("_", string.Empty);
        cleanedWord = cleanedWord.Replace("{", string.Empty);
        cleanedWord = cleanedWord.Replace("}", string.Empty);
        cleanedWord = cleanedWord.Replace("|", string.Empty);
        cleanedWord = cleanedWord.Replace("~", string.Empty);

        Debug.Log("$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$PlayVO(),targetText:"+targetText+",cleanedWord:"+cleanedWord);

        ExaminationWordVOInfo targetExaminationWordVOInfo = null;
        // The loop has no break, so when several entries share the word, the last one is used.
        for (int i = 0; i < examinationWordVOs.Count; ++i)
        {
            if (examinationWordVOs[i].targetWord == cleanedWord)
            {
                targetExaminationWordVOInfo = examinationWordVOs[i];
            }
        }

        lastPlayedExaminationWordVOInfo = targetExaminationWordVOInfo;
        
        // Cancels any earlier pending prompt so that only the newest word plays.
        StopCoroutine ("PlayVODelayed");

        if (targetExaminationWordVOInfo != null)
        {
            StartCoroutine ("PlayVODelayed",targetExaminationWordVOInfo.targetClip);
        }
        else
        {
            Debug.Log ("!!!!!!!!!!!!!!!!word not found for playing VO!!!!!!!!!!!");
            return;
        }
    }

    
    IEnumerator PlayVODelayed(AudioClip targetClip)
    {
        yield return new WaitForSeconds (.5f);
        
        if (targetClip != null)
		{
            AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source,targetClip);
		}
		else
		{
            Debug.Log ("!!!!!!!!!!!!!!!!word not found for playing VO!!!!!!!!!!!");
			yield break;
		}
    }
}
