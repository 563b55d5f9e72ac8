/*
 * Runs the tooth extractor. Once the instrument is not Idle, the eyes follow it. Dragging it
 * within 0.4 units of extractionTarget, measured in 3D, turns off dragging and hands control to
 * this action, which plays tweenSequence. FinishAction plays the voice line, turns dragging back
 * on, marks success and switches to DraggableAfterAction with a 1 s timer, so the user can drag
 * the tool away. PlayAudio plays the use sounds.
 */
using UnityEngine;

public class ToothExtractorAction : InstrumentAction {

    public TweenSequence tweenSequence;
    public Transform extractionTarget;

    private bool hasSetEyesOn = false;

    private void Update() {
        if (hasSetEyesOn == false && instrumentController.state != InstrumentController.State.Idle) {

            hasSetEyesOn = true;

            instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.Donut, gameObject);
        }

        if (instrumentController.state == InstrumentController.State.BeingDragged) {
            Vector3 dif = transform.position - extractionTarget.position;

            if (dif.magnitude < 0.4f) {
                instrumentController.dragging.canDrag = false;
                // Leaving BeingDragged keeps this check from starting the tween again on later
                // frames.
                instrumentController.state = InstrumentController.State.ControlledByAction;

                PlayTweenSequence();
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

    public void PlayAudio() {
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse, false);
    }

    public void FinishAction() {

        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);

        // Dragging is switched back on before the state change, so the tool can be moved as soon
        // as it is draggable.
        instrumentController.dragging.canDrag = true;

        actionWasSuccessful = true;

        // The timer is set before the state switch.
        instrumentController.SetWaitingAfterDragTimer (1.0f);
        instrumentController.state = InstrumentController.State.DraggableAfterAction;
    }
}
