/*
 * Runs the thermometer. While it is being dragged, it finishes when it is within 0.75 units of the
 * mouth in x and y, or when it is moved more than 0.5 units to the left of the mouth. The Begin
 * methods finish at once. isAllBetterVersion selects which examination animation plays from
 * trayPosition. Only the normal version reports completion, 1 s later.
 */
using UnityEngine;
using System.Collections;

public class ThermometerAction : InstrumentAction {

    public Vector3 trayPosition;
    public bool isAllBetterVersion;
    public Transform mouthTarget;

    private bool hasSetEyesOn = false;

    private void Update() {
        if (hasSetEyesOn == false && instrumentController.state != InstrumentController.State.Idle) {

            hasSetEyesOn = true;

            instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.Fever, gameObject);

        }

        if (instrumentController.state == InstrumentController.State.BeingDragged) {

            Vector3 dif = transform.position - mouthTarget.position;
            dif.z = 0;

            // Depth is ignored; e.g. an offset of (0.6, 0.4) has length about 0.72 and counts as
            // reaching the mouth.
            if (dif.magnitude < 0.75f) {
                PlayAnimation();
                actionWasSuccessful = true;
            } else {
                Vector3 pos = transform.position;
                // Passing far enough to the left also counts, at any height.
                if (pos.x < (mouthTarget.position.x - 0.5f)) {
                    PlayAnimation();
                    actionWasSuccessful = true;
                }
            }
        }
    }

    /// <summary>
    /// Must run while the thermometer is still on the tray, since the animations start from this
    /// position.
    /// </summary>
    public void SetTrayPosition() {
        trayPosition = transform.position;
    }

    private void PlayAnimation() {
        // Leaving BeingDragged first stops Update from starting the animation again next frame.
        instrumentController.state = InstrumentController.State.Finished;

        if (isAllBetterVersion == false) {
            StartCoroutine(instrumentController.examinationController.ThermometerAnimation(trayPosition));

            StartCoroutine(DelayedIndicator());
        } else {
            StartCoroutine(instrumentController.examinationController.ThermometerAllBetterAnimation(trayPosition));
        }
    }

    IEnumerator DelayedIndicator() {
        yield return new WaitForSeconds(1.0f);

        ExaminationController.instance.OnInstrumentActionComplete(transform.position);
    }

    public override void BeginFromStart() {
        PlayAnimation();
    }

    public override void BeginAfterDrag() {
        PlayAnimation();
    }
}
