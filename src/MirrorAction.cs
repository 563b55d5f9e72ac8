/*
 * Runs the mirror step. MoveToStartPositionAndBegin opens the patient's mouth and glides the
 * mirror to its start spot. Only then does it call instrumentController.Begin, so the controller's
 * waiting and drag handling start after the move. While active, Update plays sounds near
 * audioTarget and marks success after 2 seconds near the open mouth. It also tilts the mirror
 * according to its side of rotateTarget and starts FinishRoutine once the controller reaches
 * Finished.
 */
using UnityEngine;
using System.Collections;

public class MirrorAction : InstrumentAction
{
    public Transform startTarget;
    public Transform rotateTarget;
    public GameObject closedMouth;
    public GameObject openMouth;
    public SpriteRenderer[] sprites;
    public TweenSequence tweenSequence;
    public TouchScaler touchScaler;
    public Transform audioTarget;
    public AudioClip[] audioClips;
    
    private float currentAngle;
    private bool hasFinished;
    private float audioTimer = 0.25f;
    private float completeTimer = 2f;

    public void MoveToStartPositionAndBegin()
    {
        touchScaler.state = TouchScaler.State.Untouched;
        instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.Donut, gameObject);
        StartCoroutine(StartRoutine());
    }

    private IEnumerator StartRoutine()
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", startTarget, "time", 2f, "easetype", iTween.EaseType.easeInOutQuad));
        // The mouth swap happens at the start of the 2 second move, not after it.
        closedMouth.SetActive(false);
        openMouth.SetActive(true);
        yield return new WaitForSeconds(2.1f);

        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.sortingLayerName = "patient_3";
        }

        instrumentController.Begin();
    }

    /// <summary>
    /// Ending for controller-driven finishes. The controller's own finish routines advance the
    /// examination, so this only resets the zoom and the eyes.
    /// </summary>
    private IEnumerator FinishRoutine()
    {
        touchScaler.state = TouchScaler.State.Disabled;
        yield return new WaitForSeconds(0.75f);
        instrumentController.examinationController.ZoomToStandardPosition();

        instrumentController.examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.Donut);
    }

    /// <summary>
    /// Ending for FinishAction. Because the controller's finish routines do not run on this path,
    /// it advances the examination itself after the 2.5 seconds of waits.
    /// </summary>
    private IEnumerator FinishFromActionRoutine()
    {
        touchScaler.state = TouchScaler.State.Disabled;
        yield return new WaitForSeconds(0.5f);
        instrumentController.examinationController.ZoomToStandardPosition();
        yield return new WaitForSeconds(2.0f);
        instrumentController.examinationController.SetNextExaminationStep();
        instrumentController.examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.Donut);
    }

    private void Update()
    {
        Vector3 distanceFromAudioTarget = transform.position - audioTarget.transform.position;
        distanceFromAudioTarget.z = 0;
        if(distanceFromAudioTarget.magnitude < 1f)
        {
            // Not reset on leaving range, so the next sound can play as soon as the mirror
            // returns. After that, sounds repeat every 1.75 seconds while in range.
            audioTimer -= Time.deltaTime;
            if(audioTimer < 0)
            {
                audioTimer = 1.75f;
                AudioLib.instance.PlaySFX(audioClips);
            }
        }

        if(!hasFinished && instrumentController.state == InstrumentController.State.Finished)
        {
            hasFinished = true;
            StartCoroutine(FinishRoutine());
        }

        Vector3 distanceFromOpenMouthTarget = transform.position - openMouth.transform.position;
        distanceFromOpenMouthTarget.z = 0;
        // Time near the mouth accumulates across visits, and 2 seconds in total marks success.
        if(distanceFromOpenMouthTarget.magnitude < 0.8f)
        {
            completeTimer -= Time.deltaTime;
            if(completeTimer < 0)
            {
                actionWasSuccessful = true;
            }
        }

        // The tilt is left alone while the action controls the mirror.
        if (instrumentController.state != InstrumentController.State.ControlledByAction)
        {
            float rotationSpeed = 45f;

            // Example: left of rotateTarget the angle falls at 45 degrees a second and reaches the
            // -20 limit after about 0.44 seconds. To the right it climbs back to 0.
            if (transform.position.x < rotateTarget.position.x)
            {
                currentAngle -= Time.deltaTime * rotationSpeed;
            }
            else
            {
                currentAngle += Time.deltaTime * rotationSpeed;
            }

            if (currentAngle > 0)
            {
                currentAngle = 0;
            }

            if (currentAngle < -20f)
            {
                currentAngle = -20f;
            }

            transform.localEulerAngles = new Vector3(0, 0, currentAngle);
        }
    }

    public override void BeginFromStart()
    {
        PlayTweenSequence();
    }

    public override void BeginAfterDrag()
    {
        Debug.Log("BEGIN AFTER DRAG");
        PlayTweenSequence();
    }

    private void PlayTweenSequence()
    {
        Debug.Log("Play Tween Sequence");
        tweenSequence.Play();
        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
        touchScaler.state = TouchScaler.State.Disabled;
    }

    public override void Interrupt()
    {
        // Stops the sequence and this object's tweens so the player's drag can take over the
        // mirror.
        tweenSequence.Interrupt();
        iTween.Stop(gameObject);
    }

    /// <summary>
    /// Sets Finished and hasFinished together so Update's FinishRoutine does not also run.
    /// </summary>
    public void FinishAction()
    {
        hasFinished = true;
        instrumentController.state = InstrumentController.State.Finished;
        StartCoroutine(FinishFromActionRoutine());
    }
}
