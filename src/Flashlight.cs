/*
 * A drag that starts on the flashlight marks it as reached. Later drags either attach it within
 * 2.525 units of targetTransform or turn it to face away from the target. Attaching turns the
 * light on through ExaminationController and advances the examination step 5.1 s later.
 */
using UnityEngine;

public class Flashlight : DoctorInstrument
{
    public GameObject LightGO;
    public Transform targetTransform;

    public Transform connectionPoint;

    public void SetLightEnabled(bool shouldBe)
    {
        LightGO.SetActive(shouldBe);
    }

    #region EVENTS

    public override void On_Drag(Gesture gesture)
    {
        // IsChildOf also holds for the flashlight's own transform. The finger check ignores other
        // touches.
        if (gesture.pickedObject.transform.IsChildOf(this.gameObject.transform) &&
            (this.fingerId == gesture.fingerIndex))
        {
            hasReachedInPosition = true;
        }
        base.On_Drag(gesture);
    }

    public override void OnDragAfterReachedTarget(Gesture gesture)
    {
        SwitchToPatientLayer(0);
        
        // After attaching once, later drags skip the check, so the step is scheduled only once.
        if (!attachedTarget)
        {
            float distanceFromTarget;

            Vector3 position = transform.position;
            distanceFromTarget = Vector2.Distance(new Vector2(position.x, transform.position.y), 
                new Vector2(targetTransform.position.x, targetTransform.position.y));
            if (distanceFromTarget < 2.525f)
            {
                attachedTarget = true;
                
                SetDraggingSupportEnabled(false);
                SwitchToTrayLayer();

                ExaminationController.instance.EnableLightAndShowMonster();
                // The delay leaves time for the light and monster reveal before the next step
                // starts.
                Invoke("CompleteStep", 5.1f);
            }
            else
            {
                // delta points from the target to the flashlight. With the flashlight at (3, 0)
                // and the target at (0, 0), the angle is 0 degrees.
                Vector3 delta = transform.position - targetTransform.position;
                var angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
                Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
                // The blend factor is game time times 0.01, which Quaternion.Lerp clamps at 1.
                // After 100 s of play the rotation snaps fully every drag.
                transform.rotation = Quaternion.Lerp(transform.rotation, q, Time.time * 0.01f);
            }
        }
    }

    void CompleteStep()
    {
        ExaminationController.instance.SetNextExaminationStep();
    }
    #endregion
}
