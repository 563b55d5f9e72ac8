/*
 * Every frame, points the FaceControl's eye target at the examination's current instrument, so the
 * eyes follow whichever instrument is active. It clears the target when there is no controller or
 * no instrument.
 */
using UnityEngine;

[RequireComponent(typeof(FaceControl))]
public class EyesTargetCurrentInstrument : MonoBehaviour
{
    FaceControl faceControl;

    void Awake()
    {
        faceControl = GetComponent<FaceControl>();
    }

    void Update()
    {
        if(ExaminationController.instance != null && ExaminationController.instance.currentInstrument != null)
        {
            faceControl.eyesTarget = ExaminationController.instance.currentInstrument.transform;
        }
        else
        {
            faceControl.eyesTarget = null;
        }
    }
}
