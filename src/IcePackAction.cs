/*
 * Drives the ice pack step. While the player drags the pack, Update moves the bugs into their
 * freeze positions and freezes them once the pack gets within 1.5 units of their centre, which
 * sets actionWasSuccessful. Separately, whenever the pack is within 2.5 units of audioTarget, it
 * plays the step's instrument sounds on a timer. When the controller hands over, the action plays
 * its tween sequence instead.
 */
using UnityEngine;

public class IcePackAction : InstrumentAction
{
    public TweenSequence tweenSequence;
    public BugController bugController;
    public TouchScaler touchScaler;
    public Transform centerOfBugs;
    public Transform audioTarget;

    private bool hasMovedBugsToFrozenPosition;
    private bool hasFrozenBugs;
    private bool hasSetEyesOn;
    private bool hasSetEyesOff;

    private bool audioIsOn;
    private bool audioWasOnLastFrame;

    private float audioTimer = 0.5f;

    private void Update()
    {
        if (!hasSetEyesOn && instrumentController.state != InstrumentController.State.Disabled)
        {
            hasSetEyesOn = true;
            instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.HairBugs, gameObject);
        }

        // Runs once, on the first dragged frame, so the bugs move before the pack reaches them.
        if(!hasMovedBugsToFrozenPosition && instrumentController.state == InstrumentController.State.BeingDragged)
        {
            hasMovedBugsToFrozenPosition = true;
            bugController.MoveToFreezePositions();
            touchScaler.state = TouchScaler.State.Touched;
        }

        if (instrumentController.state == InstrumentController.State.BeingDragged && !hasFrozenBugs)
        {
            Vector3 distanceFromCenterOfBugs = transform.position - centerOfBugs.position;
            // Distances here and below ignore z, so only the on-screen x and y offset counts.
            distanceFromCenterOfBugs.z = 0;
            if (distanceFromCenterOfBugs.magnitude < 1.5f)
            {
                // Freezing happens once, and the action stays successful even if the pack moves
                // away.
                hasFrozenBugs = true;
                bugController.TurnOnFreeze();
                actionWasSuccessful = true;
            }
        }

        // Turns the eyes off once the controller reaches Finished by any route.
        if(instrumentController.state == InstrumentController.State.Finished && !hasSetEyesOff)
        {
            hasSetEyesOff = true;
            instrumentController.examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.HairBugs);
        }

        Vector3 distanceFromAudioTarget = transform.position - audioTarget.position;
        distanceFromAudioTarget.z = 0;
        if(distanceFromAudioTarget.magnitude < 2.5f)
        {
            audioIsOn = true;
        }
        else
        {
            audioIsOn = false;
        }

        // Entering range starts the wait for the first sound again.
        if(audioIsOn && !audioWasOnLastFrame)
        {
            audioTimer = 0.5f;
        }

        // Example: staying in range for 2.1 seconds plays sounds at 0.5 and 2.0 seconds. Leaving
        // and re-entering restarts the wait at 0.5.
        if(audioIsOn)
        {
            audioTimer -= Time.deltaTime;

            if(audioTimer < 0)
            {
                audioTimer = 1.5f;
                AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse);
            }
        }

        audioWasOnLastFrame = audioIsOn;
    }

    /// <summary>
    /// Plays the second sound in the step's list, so the list needs at least two entries, and shows
    /// the completion indicator at the pack.
    /// </summary>
    public void PlayAudio()
    {
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[1]);
        ExaminationController.instance.OnInstrumentActionComplete(transform.position);
    }

    public override void BeginFromStart()
    {
        PlayTweenSequence();
    }

    public override void BeginAfterDrag()
    {
        PlayTweenSequence();
    }

    /// <summary>
    /// Both hand-over routes share this, so the sequence plays the same way whether or not the
    /// player dragged first.
    /// </summary>
    private void PlayTweenSequence()
    {
        tweenSequence.Play();
        touchScaler.state = TouchScaler.State.Disabled;
    }

    private void FinishAction()
    {
        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentCompleted);
        // Finish on the controller advances the examination directly, with no tray move.
        instrumentController.Finish();
    }
}
