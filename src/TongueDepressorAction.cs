/*
 * Runs the tongue depressor. MoveToStartPositionAndBegin turns on eye tracking, moves the tool to
 * startTarget over 2 s, then calls instrumentController.Begin. The mouth opens, with a voice line,
 * the first time the tool is dragged or its tween starts. Outside Idle and WaitingForInput, while
 * the tool's front stays within 0.8 units of the open mouth, a 2 s total marks success and a voice
 * line repeats. When Finished is first seen, FinishRoutine reports completion, disables touch,
 * zooms back to the standard view after 0.75 s and turns off the eyes. FinishAction reports
 * completion at the tool's position and sends it to the tray.
 */
using UnityEngine;
using System.Collections;

public class TongueDepressorAction : InstrumentAction {

    public Transform startTarget;

    public GameObject closedMouth;
    public GameObject openMouth;

    public TweenSequence tweenSequence;

    public Transform front;

    private bool hasFinished = false;
    private bool hasOpenedMouth = false;

    /// <summary>
    /// Adds up over frames and is never reset.
    /// </summary>
    private float completeTimer = 2.0f;
    /// <summary>
    /// The first voice line in the mouth comes after 1.5 s, and each one after that comes every
    /// 1.75 s.
    /// </summary>
    private float inMouthTimer = 1.5f;
    

    public void MoveToStartPositionAndBegin() {
        instrumentController.touchScaler.state = TouchScaler.State.Untouched;

        instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.SoreThroat, gameObject);

        StartCoroutine(StartRoutine());
    }

    IEnumerator StartRoutine() {
        iTween.MoveTo(gameObject, iTween.Hash("position", startTarget, "time", 2.0f, "easetype", iTween.EaseType.easeInOutQuad));

        // Waits 0.1 s longer than the 2 s move, so Begin runs after the tool has arrived.
        yield return new WaitForSeconds(2.1f);

        instrumentController.Begin();
    }

    IEnumerator FinishRoutine()
    {
        // Called with no position, unlike FinishAction, which passes the tool's position.
        ExaminationController.instance.OnInstrumentActionComplete();

        instrumentController.touchScaler.state = TouchScaler.State.Disabled;

        yield return new WaitForSeconds(0.75f);

        instrumentController.examinationController.ZoomToStandardPosition();

        instrumentController.examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.SoreThroat);
    }

    IEnumerator FinishFromActionRoutine() {

        instrumentController.touchScaler.state = TouchScaler.State.Disabled;

        yield return new WaitForSeconds(0.5f);

        instrumentController.examinationController.ZoomToStandardPosition();

        yield return new WaitForSeconds(2.0f);

        instrumentController.examinationController.SetNextExaminationStep();

        instrumentController.examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.SoreThroat);
    }

    private void Update() {

        // The flag makes FinishRoutine start only once, on the first Finished frame.
        if (hasFinished == false && instrumentController.state == InstrumentController.State.Finished) {

            hasFinished = true;

            StartCoroutine(FinishRoutine());
        }

        // Shares hasOpenedMouth with PlayTweenSequence, so whichever path comes first opens the
        // mouth and plays the line, once.
        if (hasOpenedMouth == false && instrumentController.state == InstrumentController.State.BeingDragged) {
            closedMouth.SetActive(false);
            openMouth.SetActive(true);

            AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);

            hasOpenedMouth = true;
        }

        if (instrumentController.state != InstrumentController.State.Idle && instrumentController.state != InstrumentController.State.WaitingForInput) {

            // Measured from the tool's front to the open-mouth object, in x and y only.
            Vector3 dif = front.position - openMouth.transform.position;
            dif.z = 0;

            if (dif.magnitude < 0.8f) {
                completeTimer -= Time.deltaTime;
                if (completeTimer < 0) {
                    actionWasSuccessful = true;
                }

                inMouthTimer -= Time.deltaTime;
                if (inMouthTimer < 0) {
                    // Resetting to 1.75 makes the lines repeat: at 1.5 s, 3.25 s, 5 s of time
                    // spent in the mouth.
                    inMouthTimer = 1.75f;

                    AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
                }
            }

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

        if (hasOpenedMouth == false) {
            hasOpenedMouth = true;
            closedMouth.SetActive(false);
            openMouth.SetActive(true);
            AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
        }

        Debug.Log("Play Tween Sequence");

        tweenSequence.Play();

        instrumentController.touchScaler.state = TouchScaler.State.Disabled;
    }

    public override void Interrupt() {
        tweenSequence.Interrupt();
        iTween.Stop(this.gameObject);
    }

    public void FinishAction() {

        ExaminationController.instance.OnInstrumentActionComplete(transform.position);

        StartCoroutine(instrumentController.MoveToTrayAndFinish());
    }
}
