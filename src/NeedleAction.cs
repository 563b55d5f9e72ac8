/*
 * Runs the needle instrument. Once the instrument leaves Idle, the patient's eyes start following
 * it. Dragging it within 0.4 units of needleTarget turns off dragging and hands control to this
 * action, which plays tweenSequence. WaitForInjection arms an injection that fires on the next
 * touch relayed by NeedleTouchPad, or when a 1.5 s countdown runs out. Inject plays the use audio
 * and injectTweenSequence, then reports completion to ExaminationController 1.5 s later.
 * FinishAction separately marks the instrument finished and advances the examination step.
 */
using UnityEngine;
using System.Collections;

public class NeedleAction : InstrumentAction {

    public TweenSequence tweenSequence;
    public TweenSequence injectTweenSequence;
    public Transform needleTarget;

    private bool hasSetEyesOn = false;

    private bool isWaitingForInjection = false;
    /// <summary>
    /// Counts down only while waiting and is never reset, so any later wait starts from whatever
    /// time is left.
    /// </summary>
    private float waitingForInjectionTimer = 1.5f;

    private void Update() {

        // One-shot: the flag makes the eyes switch on only the first frame the instrument is not
        // Idle.
        if (hasSetEyesOn == false && instrumentController.state != InstrumentController.State.Idle) {

            hasSetEyesOn = true;

            instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.Donut, gameObject);
        }

        if (instrumentController.state == InstrumentController.State.BeingDragged) {
            Vector3 dif = transform.position - needleTarget.position;

            // Full 3D distance, z included.
            if (dif.magnitude < 0.4f) {
                // Leaving BeingDragged stops this branch from running again on the next frame, so
                // the tween starts only once.
                instrumentController.dragging.canDrag = false;
                instrumentController.state = InstrumentController.State.ControlledByAction;

                PlayTweenSequence();
            }
        }

        if (isWaitingForInjection) {
            waitingForInjectionTimer -= Time.deltaTime;
            if (waitingForInjectionTimer < 0) {
                isWaitingForInjection = false;

                Inject();
            }
        }
    }

    private void PlayTweenSequence() {
        tweenSequence.Play();
        instrumentController.touchScaler.state = TouchScaler.State.Disabled;
    }

    public override void BeginFromStart() {
        PlayTweenSequence();
    }

    public override void BeginAfterDrag() {
        PlayTweenSequence();
    }

    public override void Interrupt() {
        
    }

    public void FinishAction() {

        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentCompleted);

        instrumentController.state = InstrumentController.State.Finished;
        instrumentController.examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.Donut);

        instrumentController.examinationController.SetNextExaminationStep();
    }

    public void TouchDown() {
        // A touch counts only while an injection is armed; at any other time it is ignored.
        if (isWaitingForInjection) {
            isWaitingForInjection = false;
            Inject();
        }
    }

    public void WaitForInjection() {
        isWaitingForInjection = true;
    }

    private void Inject() {

        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse, false);

        // Clearing the flag here means a touch and the countdown cannot both inject.
        isWaitingForInjection = false;
        injectTweenSequence.Play();

        StartCoroutine(DelayedActionComplete());
    }

    IEnumerator DelayedActionComplete() {
        // Completion is reported 1.5 s after the inject tween starts.
        yield return new WaitForSeconds (1.5f);

        ExaminationController.instance.OnInstrumentActionComplete (transform.position);
    }
}
