/*
 * Handles the syringe after it reaches its target. Drags turn it toward targetTransform; within
 * 1.925 units it attaches, plays the patient voice, pops the balloon and reports the action
 * complete. Update then waits for the finger and mouse to lift, or for a touch on the tray, before
 * CompleteStep disables dragging and advances the step once.
 */
using UnityEngine;

public class Syringe : DoctorInstrument
{
	public Transform	targetTransform;
	public Transform	connectionPoint;
	
	
	
	public override void On_Drag(Gesture gesture)
	{
		if(gesture.pickedObject.transform.IsChildOf(gameObject.transform) && fingerId == gesture.fingerIndex)
		{
			hasReachedInPosition = true;
		}
		
		base.On_Drag(gesture);
	}
	
		
	public override void OnDragAfterReachedTarget(Gesture gesture)
	{
		SwitchToPatientLayer();
		if(!attachedTarget)
		{		
			float distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(targetTransform.position.x, targetTransform.position.y));
			// attachedTarget latches, so the attach sequence runs only once.
			if(distance < 1.925f)
			{
				attachedTarget = true;
                SwitchToTrayLayer();
                AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
                ExaminationController.instance.PopBalloon();
                ExaminationController.instance.OnInstrumentActionComplete(this.transform.position);
                instrumentActionCompleted = true;
			}
            else{
                

        
                Vector3 vectorToTarget = transform.position - targetTransform.position;
                // Same aim as the spray, plus a fixed 25.5-degree offset.
                float angleInDegrees = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg + 25.5f;
                Quaternion targetRotation = Quaternion.AngleAxis(angleInDegrees, Vector3.forward);
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.time * 0.01f);
            }
		}
	}
	
	void Update()
	{
		if(instrumentActionCompleted && !triggeredCompleteStep)
		{
            // && binds before ||, so this reads as (no touches and no mouse button) or
            // touchingTray.
            if(Input.touchCount < 1 && !Input.GetMouseButton(0) || touchingTray)
            {
	            //wait until the user lifts the finger or touches the tray
				CompleteStep();
			}
			
        }
	}
    
    void CompleteStep()
    {
        SetDraggingSupportEnabled(false);

        // Set before advancing, so Update never calls this again.
        triggeredCompleteStep = true;
		ExaminationController.instance.SetNextExaminationStep();
    }
    
}
