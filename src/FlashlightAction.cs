/*
 * Shows the flashlight beam, the sore-throat creature and its looping bug sound while the
 * flashlight is inside a rectangle bounded by minTarget and maxTarget, and hides them when it
 * leaves. Update compares this frame's flag with last frame's, so the on and off routines run only
 * on a change. It marks success after 2.5 seconds inside in total. When the controller hands over
 * instead, PlayAutomatically moves the flashlight to the mouth and back and then advances the
 * examination itself.
 */
using UnityEngine;
using System.Collections;

public class FlashlightAction : InstrumentAction
{
    public Transform mouthTarget;
    public Transform trayTarget;
    public Transform minTarget;
    public Transform maxTarget;
    public GameObject beamObject;
    public GameObject switchObject;
    public GameObject soreThroatMonster;

    public AudioClip bugAudioLoop;

    private bool flashlightIsOn;
    private bool flashlightWasOnLastFrame;
    private bool hasSetEyesOn;
    private bool hasPlayedVO;

    /// <summary>
    /// Counts total time inside the rectangle and is not reset on leaving, so two 1.5 second visits
    /// also succeed.
    /// </summary>
    private float flashlightTimer = 2.5f;
    
    private void Update()
    {
        if (!hasSetEyesOn && instrumentController.state != InstrumentController.State.Disabled)
        {
            hasSetEyesOn = true;
            instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.SoreThroat, gameObject);
        }

        // Saved before recomputing so the edge checks below see the previous frame's value.
        flashlightWasOnLastFrame = flashlightIsOn;

        // Strict box test on x and y only, so minTarget must be the lower-left corner and
        // maxTarget the upper-right.
        if(transform.position.x > minTarget.position.x && transform.position.x < maxTarget.position.x && transform.position.y > minTarget.position.y && transform.position.y < maxTarget.position.y)
        {
            flashlightIsOn = true;
        }
        else
        {
            flashlightIsOn = false;
        }

        if(flashlightIsOn)
        {
            flashlightTimer -= Time.deltaTime;
            if(flashlightTimer < 0)
            {
                actionWasSuccessful = true;
            }
        }

        if(flashlightIsOn && !flashlightWasOnLastFrame)
        {
            TurnFlashlightOn();
        }
        else if(!flashlightIsOn && flashlightWasOnLastFrame)
        {
            TurnFlashlightOff();
        }
	}

    private IEnumerator PlayAutomatically()
    {
        instrumentController.state = InstrumentController.State.ControlledByAction;

        iTween.MoveTo(gameObject, iTween.Hash("position", mouthTarget, "time", 1, "easetype", iTween.EaseType.easeInOutQuad));

        // The 3.5 second wait covers the 1 second move plus 2.5 seconds at the mouth.
        yield return new WaitForSeconds(3.5f);

        iTween.MoveTo(gameObject, iTween.Hash("position", trayTarget, "time", 1, "easetype", iTween.EaseType.easeInOutQuad));

        yield return new WaitForSeconds(1.1f);

        // This path ends the step itself, without InstrumentController's tray routine.
        instrumentController.state = InstrumentController.State.Finished;
        instrumentController.examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.SoreThroat);

        instrumentController.examinationController.SetNextExaminationStep();
    }

    public override void BeginFromStart()
    {
        StartCoroutine(PlayAutomatically());
    }

    public override void BeginAfterDrag()
    {
        StartCoroutine(PlayAutomatically());
    }

    public override void Interrupt()
    {
        // Stopping the coroutine keeps an interrupted auto-play from advancing the examination.
        // iTween.Stop with no argument stops every tween in the scene, not just this object's.
        StopAllCoroutines();
        iTween.Stop();
    }

    private void TurnFlashlightOn()
    {
        beamObject.SetActive(true);
        // The patient line plays only the first time the light turns on.
        if(!hasPlayedVO)
        {
            hasPlayedVO = true;
            AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
        }

        // Index 0 plays on switching on and index 1 on switching off, so the step's list needs at
        // least two entries.
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[0]);
        AudioLib.instance.PlaySFX(bugAudioLoop, true);
        switchObject.SetActive(true);
        soreThroatMonster.SetActive(true);
        instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.SoreThroat, soreThroatMonster);
    }

    private void TurnFlashlightOff()
    {
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[1]);
        AudioLib.instance.StopLoopingSFX();
        beamObject.SetActive(false);
        switchObject.SetActive(false);
        soreThroatMonster.SetActive(false);
        // The eyes go back to following the flashlight once the creature is hidden.
        instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.SoreThroat, gameObject);
    }
}
