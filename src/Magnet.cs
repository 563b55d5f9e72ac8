/*
 * Fetches the hose handle with the magnet. While dragged, it turns toward targetTransform, and
 * within 3.5 units it counts as attached. It then pulls the handle container toward
 * connectionPoint and parents it within 0.5 units. Update reports the action every frame while
 * attached. On release it schedules CompleteStep, which moves the hose sprites to the DoctorTray
 * layer and advances the examination.
 */
using UnityEngine;

public class Magnet : DoctorInstrument {
	public Transform targetTransform;
	public Transform connectionPoint;

    [HideInInspector]
	public bool alreadyTriggeredComplete;

	private bool attachComplete;
	
	/// <summary>
	/// A drag by the owning finger on the magnet or any child of it marks it as in position before
	/// the base handler runs.
	/// </summary>
	public override void On_Drag(Gesture gesture){
		if(gesture.pickedObject.transform.IsChildOf(gameObject.transform) && fingerId == gesture.fingerIndex){
			hasReachedInPosition = true;
		}
		base.On_Drag(gesture);
	}

	public override void OnDragAfterReachedTarget(Gesture gesture){
		if(!attachedTarget){
			SwitchToPatientLayer(0);

			float distance = Vector2.Distance(new Vector2(transform.position.x,transform.position.y) , new Vector2(targetTransform.position.x,targetTransform.position.y));
			if(distance < 3.5f){
				attachedTarget = true;
				AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentCompleted[0],false);
				SwitchToTrayLayer();
			}else{
				RotateTowardsTarget();
			}
		}else{
			if(!alreadyTriggeredComplete && !attachComplete){
				GameObject hoseHandleContainer = ExaminationController.instance.hoseHandleContainerGO;
				// Lerp clamps its factor to 0..1, and Time.time*0.01 grows with play time. At t =
				// 20 s each frame closes 20% of the gap; from t = 100 s the handle jumps straight
				// to connectionPoint.
				hoseHandleContainer.transform.position = Vector3.Lerp(hoseHandleContainer.transform.position,connectionPoint.position,Time.time*0.01f);



				float distance = Vector2.Distance(new Vector2(transform.position.x,transform.position.y) , new Vector2(targetTransform.position.x,targetTransform.position.y));
				if(distance < 0.5f){
					attachComplete = true;
					hoseHandleContainer.transform.parent = transform;
					instrumentUsageCompletedAtTime = Time.time;
					ExaminationController.instance.OnInstrumentActionComplete(transform.position);
					AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentCompleted[0],false);

					ExaminationController.instance.hoseHandle.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "DoctorTray";
					ExaminationController.instance.hoseHandleDS.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "DoctorTray";
				}else if(!attachComplete && !attachedTarget){
					RotateTowardsTarget();
				}
			}
		}
	}

	void RotateTowardsTarget(){
		if(!attachComplete){
			Vector3 relativePos = transform.position - targetTransform.position;
			// Angle of the vector from the target to the magnet: a magnet one unit right of and
			// one above its target gives 45 degrees.
			float angle = Mathf.Atan2(relativePos.y, relativePos.x) * Mathf.Rad2Deg;
	    	Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			// The offset applied last time is taken back before blending, so it is not added again.
			transform.rotation = Quaternion.Lerp(transform.rotation*Quaternion.AngleAxis(12.5f, Vector3.forward),rotation,Time.time*0.01f);
			
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,transform.localEulerAngles.y,transform.localEulerAngles.z-12.5f);
		}
	}




	private void Update() {
		if(!alreadyTriggeredComplete){
			if(attachedTarget){
				ExaminationController.instance.OnInstrumentActionComplete(transform.position);
			}
			if((Input.touchCount < 1 && !Input.GetMouseButton(0))){
				if(attachedTarget){
					SetDraggingSupportEnabled(false);
					alreadyTriggeredComplete = true;
					GameObject hoseHandleContainer = ExaminationController.instance.hoseHandleContainerGO;
					hoseHandleContainer.transform.parent = transform;
					// Completion waits until 2.8 s after the handle connected, at least 0.1 s.
					// Connected at t = 10 and released at t = 11 gives 1.8 s; released at t = 14
					// gives 0.1 s. CompleteStep is found by name.
					Invoke("CompleteStep",Mathf.Max(0.1f,instrumentUsageCompletedAtTime + 2.8f - Time.time));
				}
			}
		}
	}
	void CompleteStep(){
		ExaminationController.instance.hoseHandle.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "DoctorTray";
		ExaminationController.instance.hoseHandleDS.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "DoctorTray";
		ExaminationController.instance.hoseTop.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "DoctorTray";
		ExaminationController.instance.SetNextExaminationStep();
	}
}
