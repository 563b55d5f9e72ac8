/*
 * Handles the spray after it reaches its target. Each drag turns it toward targetTransform until
 * it comes within 2.525 units. It then attaches, stops dragging, tells the ExaminationController
 * to spray, and advances the step 5.8 s later.
 */
using UnityEngine;

public class Spray : DoctorInstrument
{
	public Transform	targetTransform;
	public Transform	connectionPoint;
	public Transform tip;
	
	
	
	public override void On_Drag(Gesture gesture)
	{
		// Sets hasReachedInPosition before base.On_Drag runs, when the picked object lies in this
		// instrument's hierarchy and the finger is the one that grabbed it.
		if(gesture.pickedObject.transform.IsChildOf(gameObject.transform) && fingerId == gesture.fingerIndex)
		{
			hasReachedInPosition = true;
		}
		
		base.On_Drag(gesture);
	}
	
		
	public override void OnDragAfterReachedTarget(Gesture gesture)
	{
        Debug.Log("Spray.OnDragAfterReachedTarget(),attachedTarget:" + attachedTarget);
		SwitchToPatientLayer();
		if(!attachedTarget)
		{		
			float distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(targetTransform.position.x, targetTransform.position.y));
            Debug.Log("distance:" + distance);
			// attachedTarget latches, so the spray and the delayed CompleteStep start only once.
			if(distance < 2.525f)
			{
				attachedTarget = true;
                SetDraggingSupportEnabled(false);
                SwitchToTrayLayer();
                ExaminationController.instance.UseSpray();
                // CompleteStep is found by its name, so this string must match the method.
                Invoke("CompleteStep", 5.8f);
			}
            else
            {
                Vector3 vectorToTarget = transform.position - targetTransform.position;
                float angleInDegrees = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
                Quaternion targetRotation = Quaternion.AngleAxis(angleInDegrees, Vector3.forward);
                // Turns the spray along the line from the target to itself; the blend factor grows
                // with Time.time, and Lerp clamps it at 1.
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.time * 0.01f);
            }
		}
	}
    
    void CompleteStep()
    {
            ExaminationController.instance.SetNextExaminationStep();
    }
    
}
