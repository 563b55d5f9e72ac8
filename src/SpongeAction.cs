/*
 * Runs the sponge instrument. Once the instrument is not Idle, the patient's eyes follow it. Each
 * frame it measures the distance to the forehead in x and y. Within 2.5 units a 2 s countdown
 * runs, and when it ends the action counts as successful and sweat stops. Within 4.25 units a
 * looping dab sound starts when the sponge comes in and stops when it leaves. It also mirrors drag
 * states onto the touch scaler, and switches the eyes off once Finished, whether Finished is
 * reached through Update or FinishAction.
 */
using UnityEngine;

public class SpongeAction : InstrumentAction {

    public TweenSequence tweenSequence;
    public Transform foreheadTarget;
    public SweatEmitter sweatEmitter;
    public AudioClip dabAudio;

    private bool hasSetEyesOn = false;
    private bool hasSetEyesOff = false;

    private bool isNearHead = false;
    private bool wasNearHeadLastFrame = false;

    /// <summary>
    /// Adds up over frames and is never reset, so 2 s in total near the forehead is enough, even in
    /// separate stretches.
    /// </summary>
    private float completeTimer = 2.0f;

    private float audioTimer = 0.5f;
    private float timeBetweenAudioPlays = 0.75f;

    private void Update() {

        // The previous value is saved before recomputing isNearHead, so the check below sees only
        // transitions.
        wasNearHeadLastFrame = isNearHead;

        if (hasSetEyesOn == false && instrumentController.state != InstrumentController.State.Idle) {

            hasSetEyesOn = true;

            instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.Fever, gameObject);
        }

        Vector3 dif = transform.position - foreheadTarget.position;
        // Depth is ignored, so only the on-screen distance counts.
        dif.z = 0;

        if (dif.magnitude < 2.5f) {

            completeTimer -= Time.deltaTime;
            if (completeTimer < 0) { 
                actionWasSuccessful = true;
                sweatEmitter.shouldEmit = false;
            }
        }

        if (dif.magnitude < 4.25f) {
            isNearHead = true;
        } else {
            isNearHead = false;
        }

        // Sound changes only when the sponge enters or leaves the 4.25 range, so the loop is not
        // restarted every frame.
        if (isNearHead != wasNearHeadLastFrame) {
            if (isNearHead) 
                AudioLib.instance.PlaySFX(dabAudio, true);
             else
                AudioLib.instance.StopLoopingSFX();
        }

        if (instrumentController.state == InstrumentController.State.WaitingAfterDrag) {
            instrumentController.touchScaler.state = TouchScaler.State.Untouched;
        } else if (instrumentController.state == InstrumentController.State.BeingDragged) {
            instrumentController.touchScaler.state = TouchScaler.State.Touched;
        }

        if (instrumentController.state == InstrumentController.State.Finished && hasSetEyesOff == false) {
            hasSetEyesOff = true;

            instrumentController.examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.Fever);
        }
    }

    public override void BeginFromStart() {
        PlayTweenSequence();
    }

    public override void BeginAfterDrag() {
        Debug.Log("BEGIN AFTER DRAG");
        PlayTweenSequence();
    }

    private void PlayTweenSequence() {

        Debug.Log("Play Tween Sequence");

        tweenSequence.Play();

        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);

        instrumentController.touchScaler.state = TouchScaler.State.Disabled;
    }

    public override void Interrupt() {
        tweenSequence.Interrupt();
        iTween.Stop(this.gameObject);
    }

    public void FinishAction() {
        instrumentController.state = InstrumentController.State.Finished;

        instrumentController.examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.Fever);
        // Setting the flag stops Update from switching the eyes off a second time.
        hasSetEyesOff = true;

        instrumentController.examinationController.SetNextExaminationStep();
    }
}
