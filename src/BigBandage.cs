/*
 * Lets only the first drag after the target is reached start the big-bandage routine on
 * ExaminationController. The flag stops later drags from starting it again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BigBandage : DoctorInstrument
{
    public Animation bigBandageAnimation;
    bool alreadyTriggeredCompletingAction = false;

    public override void OnDragAfterReachedTarget(Gesture gesture)
    {
        if (!alreadyTriggeredCompletingAction)
        {
            alreadyTriggeredCompletingAction = true;
            // The coroutine runs on the controller's object, not on the bandage's.
            ExaminationController.instance.StartCoroutine(ExaminationController.instance.UseBigBandage());
        }
    }
}
