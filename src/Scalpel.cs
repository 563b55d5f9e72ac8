/*
 * Cuts the hose when the tip comes within 0.2 units of the cut-off point during a drag, or when
 * the tip collider touches hoseBottom. CutOff reports the action and drops the lower hose piece.
 * Update then waits for the finger to lift and schedules CompleteStep, which advances the
 * examination.
 */
using UnityEngine;

public class Scalpel : DoctorInstrument {

	public Transform tipTarget;
	public Transform hoseCutOffPointTarget;

	bool alreadyCutOff;

    [HideInInspector]
	public bool alreadyTriggeredComplete;

    public Collider2D tipCollider;


	public override void On_Drag(Gesture gesture){
		if(gesture.pickedObject.transform.IsChildOf(gameObject.transform) && fingerId == gesture.fingerIndex){
			hasReachedInPosition = true;
		}
		base.On_Drag(gesture);
	}

	public override void OnDragAfterReachedTarget(Gesture gesture){

		SwitchToPatientLayer(0);

		if(!alreadyCutOff){
			float distance = Vector2.Distance(new Vector2(tipTarget.position.x,tipTarget.position.y) , new Vector2(hoseCutOffPointTarget.position.x,hoseCutOffPointTarget.position.y));
			if(distance < 0.2f && !alreadyCutOff){
				CutOff();
			}
		}
	}


	/// <summary>
	/// Can run from both drag and collision; only the first call cuts, so the sounds and the
	/// completion report play once.
	/// </summary>
	public void CutOff(){
		if(alreadyCutOff) return;
		alreadyCutOff = true;

		instrumentUsageCompletedAtTime = Time.time;

		ExaminationController.instance.OnInstrumentActionComplete(transform.position);



		if(ExaminationController.instance.hoseBottomGO){
			AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse,false);
			// The cut sound plays whenever the piece exists. The voice line and the 2.7 s drop to
			// y = -5 play only when its parent is active.
			if(ExaminationController.instance.hoseBottomGO.transform.parent.gameObject.active){
				AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
				Utils.GetOrAddComponent<PositionTweenable>(ExaminationController.instance.hoseBottomGO).TweenXYPosition(new Vector3(ExaminationController.instance.hoseBottomGO.transform.position.x,-5,0),2.7f,0,iTween.EaseType.easeOutExpo);
			}
		}
	}





	private void Update() {
		if(!alreadyTriggeredComplete){

			if((Input.touchCount < 1 && !Input.GetMouseButton(0))){
				if(alreadyCutOff){
					SetDraggingSupportEnabled(false);
					alreadyTriggeredComplete = true;
					// The step ends 0.5 s after the cut, or 0.1 s after release if that has
					// passed: a cut at t = 8.0 and release at t = 8.2 gives 0.3 s.
					Invoke("CompleteStep",Mathf.Max(0.1f,instrumentUsageCompletedAtTime + 0.5f - Time.time));
				}
			}
			
		}
	}
	void CompleteStep(){
		ExaminationController.instance.SetNextExaminationStep();
	}

}
