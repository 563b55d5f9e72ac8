/*
 * Turns the needle partway toward targetTransform on each drag frame. Within 2.18 units it locks,
 * moves to the tray layer and hands over to the controller's manual needle usage. If the finger
 * lifts after reaching position but before that, a stopped playback is resumed once.
 */
using UnityEngine;

public class Needle : DoctorInstrument {

	public Transform targetTransform;
	public Transform connectionPoint;

	private bool alreadyTriggeredContinueAutoPlayback;


	public override void On_Drag(Gesture gesture){
		if(gesture.pickedObject.transform.IsChildOf(gameObject.transform) && fingerId == gesture.fingerIndex){
			hasReachedInPosition = true;
		}
		base.On_Drag(gesture);
	}

	public override void OnDragAfterReachedTarget(Gesture gesture){
		Debug.Log("Needle.OnDragAfterReachedTarget(),attachedTarget:"+attachedTarget);
		SwitchToPatientLayer(0);
		if(!attachedTarget){
			float distance = Vector2.Distance(new Vector2(transform.position.x,transform.position.y) , new Vector2(targetTransform.position.x,targetTransform.position.y));
			Debug.Log("distance:"+distance);
			if(distance < 2.18f){
				attachedTarget = true;
				SetDraggingSupportEnabled(false);
				SwitchToTrayLayer();
				ExaminationController.instance.SwitchToManualNeedleUsage();
			}else{
				Vector3 relativePos = transform.position - targetTransform.position;
				float angle = Mathf.Atan2(relativePos.y, relativePos.x) * Mathf.Rad2Deg;
		    	Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
				// Time.time*0.01 rises with play time and Lerp caps it at 1, so from t = 100 s the
				// needle snaps to the target angle.
				transform.rotation = Quaternion.Lerp(transform.rotation,rotation,Time.time*0.01f);
			}
		}
	}

	public override void On_TouchUp(Gesture gesture){
		if(gesture.fingerIndex == fingerId){
			fingerId = -1;
			if(hasReachedInPosition && !attachedTarget && ExaminationController.instance.playbackStopped && !alreadyTriggeredContinueAutoPlayback){
				alreadyTriggeredContinueAutoPlayback = true;
				ExaminationController.instance.ContinueWaitingAction();
			}
		}
	}

}
