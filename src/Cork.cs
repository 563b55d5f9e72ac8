/*
 * On each drag after the target is reached, measures the 2D distance from the cork to targetIn.
 * Within 0.125 units it plays the patient's line and locks the cork in place.
 * ExaminationController is told to continue in every case.
 */
using UnityEngine;

public class Cork : DoctorInstrument
{
    public override void OnDragAfterReachedTarget(Gesture gesture)
    {
        Debug.Log("OnDragAfterReachedTarget()");
        SwitchToPatientLayer(56);
        
        float distanceFromOpening;

        Vector3 position = transform.position;
        // Only x and y are compared, so depth differences are ignored.
        distanceFromOpening = Vector2.Distance(new Vector2(position.x, transform.position.y), new Vector2(targetIn.position.x, targetIn.position.y));
        if (distanceFromOpening < 0.125f)
        {
            AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
            SetDraggingSupportEnabled(false);
            SwitchToPatientLayer(54);

            hasReachedInPosition = true;
        }
        // Called whether or not the cork was close enough.
        ExaminationController.instance.ContinueWaitingAction();
    }
}
