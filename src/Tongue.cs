/*
 * Hides the letters at Start and shows vowels as blanks; PopLetters then grows the letters in one
 * by one and subscribes to rod detections. Once every vowel letter is marked found,
 * CheckIfAllFound stops input, plays the completed-word line and a second later advances the
 * examination step unless it is already in the extro step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tongue : MonoBehaviour
{
    public List<TongueLetter> letters;
    public List<TongueKnotController> tongueKnotControllers;

    protected static Tongue _instance;

    bool alreadyTriggeredCompleteEvent;

    void Start()
    {
        for (int i = 0; i < letters.Count; i++)
        {
            TongueLetter letter = letters[i];
            letter.orgScale = letter.transform.localScale;
            letter.found = false;

            // Letter i is parented to knot controller i + 1, capped at the last one: with four
            // controllers, letters 0 to 2 go to controllers 1 to 3 and later letters share
            // controller 3. At least one controller is needed.
            letter.transform.parent = tongueKnotControllers[Mathf.Min(tongueKnotControllers.Count - 1, i + 1)].gameObject.transform;
            letter.transform.localScale = Vector3.zero;

            if (letter.vowel)
            {
                letter.textMesh.text = "_";
                letter.shadow.enabled = false;
            }
        }
    }

    public void HandleOnRodsDetected(List<BRILELORFoundRod> foundRods)
    {
    }

    public IEnumerator PopLetters()
    {
        for (int i = 0; i < letters.Count; i++)
        {     
            // Each letter regrows to its recorded x scale over 0.5 seconds, 0.15 seconds after the
            // previous one.
            letters[i].GetOrAddComponent<ScaleTweenable>().TweenScale(letters[i].orgScale.x, 0.5f, 0, iTween.EaseType.easeOutElastic);

            yield return new WaitForSeconds(0.15f);
        }

        BRILELORManager.instance.OnRodsDetected += HandleOnRodsDetected;
    }

    void SwitchToComplete()
    {
        if (!ExaminationController.instance.isInExtroStep())
        {
            ExaminationController.instance.SetNextExaminationStep();
        }
    }

    public int foundCount
    {
        get
        {
            int theCount = 0;

            for (int i = 0; i < letters.Count; i++)
            {
                TongueLetter theLetter = letters[i];
                if (theLetter.vowel && letters[i].found)
                {
                    theCount++;
                }
            }

            return theCount;
        }
    }

    public void CheckIfAllFound()
    {
        bool finished = true;

        // A letter list with no vowels counts as finished on the first call.
        for (int i = 0; i < letters.Count; i++)
        {
            TongueLetter theLetter = letters[i];
            if (theLetter.vowel && !letters[i].found)
            {
                finished = false;
            }
        }

        if (finished)
        {
            BRILELORManager.instance.OnRodsDetected -= HandleOnRodsDetected;
            ExaminationController.instance.ListenForUserInput(false);
            // Completion effects run once, though the unsubscribe and input stop repeat on every
            // later finished call.
            if (!alreadyTriggeredCompleteEvent)
            {
                ExaminationVOController.instance.PlayCompletedWordVO();
                Invoke("SwitchToComplete", 1.0f);
                alreadyTriggeredCompleteEvent = true;
            }
        }
    }

    public static Tongue instance
    {
        get
        {
            // Found once and cached; stays null and logs a warning when the scene has no Tongue.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(Tongue)) as Tongue;

                if (_instance == null)
                {
                    Debug.Log("Warning: there should always be an instance of Tongue in the scene.");
                }
            }

            return _instance;
        }
    }
}
