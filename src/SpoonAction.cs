/*
 * Runs the medicine spoon. While it is being dragged, it finishes when it is within 0.75 units of
 * the mouth in x and y, or when it is moved more than 0.5 units to the left of the mouth.
 * Finishing marks the instrument Finished, starts the medicine animation from trayPosition and
 * reports completion after 1 s. The Begin methods finish at once without the drag check.
 */
using UnityEngine;
using System.Collections;

public class SpoonAction : InstrumentAction {

    public Vector3 trayPosition;
    public Transform mouthTarget;

    /// <summary>
    /// trayPosition is passed to the finish animation, so this must run before the spoon is moved
    /// off the tray.
    /// </summary>
    public void SetTrayPosition() {
        trayPosition = transform.position;
    }

    private void Update() {
        if (instrumentController.state == InstrumentController.State.BeingDragged) {

            Vector3 dif = transform.position - mouthTarget.position;
            dif.z = 0;

            if (dif.magnitude < 0.75f) {
                PlayAnimation();
                actionWasSuccessful = true;
            } else {
                Vector3 pos = transform.position;
                // With the mouth at x = 2, any position with x below 1.5 finishes, however far it
                // is vertically.
                if (pos.x < (mouthTarget.position.x - 0.5f)) {
                    PlayAnimation();
                    actionWasSuccessful = true;
                }
            }
        }
    }

    private void PlayAnimation() {
        // Leaving BeingDragged first stops Update from starting the animation again on later
        // frames.
        instrumentController.state = InstrumentController.State.Finished;
        StartCoroutine(instrumentController.examinationController.MedicineFinishAnimation(trayPosition));

        StartCoroutine(DelayedIndicator());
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
