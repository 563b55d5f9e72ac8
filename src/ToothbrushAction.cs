/*
 * Runs the toothbrush. While it is being dragged, bubbles are emitted only when the brush lies
 * strictly inside the rectangle set by minBrushTarget and maxBrushTarget. Success comes once
 * toothBrushing reports bubbles in all corners. When the instrument becomes Finished, the bubbles
 * are cleared, the dirty mouth is swapped for the clean one, the rotten tooth is shown and the
 * eyes are turned off, each once. FinishAction plays the completed line, sets Finished, disables
 * touch and advances the step 1.1 s later.
 */
using UnityEngine;
using System.Collections;

public class ToothbrushAction : InstrumentAction {

    public Transform minBrushTarget;
    public Transform maxBrushTarget;

    public ToothBrushing toothBrushing;

    public TweenSequence tweenSequence;

    public GameObject dirtyMouth;
    public GameObject cleanMouth;
    public GameObject rottenTooth;

    private bool hasRemovedBubbles = false;
    private bool hasSetEyesOn = false;
    private bool hasSetEyesOff = false;

    private void Update() {

        if (hasSetEyesOn == false && instrumentController.state != InstrumentController.State.Idle) {

            hasSetEyesOn = true;

            instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.Donut, gameObject);
        }

        if (instrumentController.state == InstrumentController.State.BeingDragged) {

            Vector3 pos = transform.position;
            // Strict bounds: a brush exactly on an edge does not emit.
            if (pos.x > minBrushTarget.position.x && pos.x < maxBrushTarget.position.x) {
                if (pos.y > minBrushTarget.position.y && pos.y < maxBrushTarget.position.y) {

                    toothBrushing.EmitOn();

                } else {
                    toothBrushing.EmitOff();
                }
            } else {
                toothBrushing.EmitOff();
            }
        } else if (instrumentController.state == InstrumentController.State.ControlledByAction) {
            
        } else { 
            // Every other state, including Idle and Finished, stops emission; ControlledByAction
            // is skipped above, so emission stays as it was during that state.
            toothBrushing.EmitOff();
        }

        // Latches: once set, success is never cleared here.
        if (toothBrushing.hasEmittedInAllCorners) {
            actionWasSuccessful = true;
        }

        if (instrumentController.state == InstrumentController.State.Finished && hasRemovedBubbles == false) {
            hasRemovedBubbles = true;

            toothBrushing.RemoveBubbles();

            dirtyMouth.SetActive(false);
            cleanMouth.SetActive(true);
            rottenTooth.SetActive(true);
        }

        if (hasSetEyesOff == false && instrumentController.state == InstrumentController.State.Finished) {
            hasSetEyesOff = true;

            instrumentController.examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.Donut);
        }
    }

    public override void BeginFromStart() {
        PlayTweenSequence();
    }

    public override void BeginAfterDrag() {
        PlayTweenSequence();
    }

    private void PlayTweenSequence() {
        tweenSequence.Play();

        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
    }

    public override void Interrupt() {
        tweenSequence.Interrupt();
        iTween.Stop(this.gameObject);
    }

    public void FinishAction() {
        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentCompleted);

        // Setting Finished here lets Update do the mouth swap and switch off the eyes on its next
        // frame.
        instrumentController.state = InstrumentController.State.Finished;
        instrumentController.touchScaler.state = TouchScaler.State.Disabled;
        StartCoroutine(FinishRoutine());
    }

    IEnumerator FinishRoutine() {

        // The next step comes 1.1 s after the completed voice line starts.
        yield return new WaitForSeconds(1.1f);

        instrumentController.examinationController.SetNextExaminationStep();
    }
}
