/*
 * Cuts the grass. The first drag at the target starts both blades wobbling and plays the patient
 * voice, and every drag frame cuts the blades near the scissors. Once the grass is fully cut,
 * releasing the touch stops the blades, turns dragging off and advances the examination; Update or
 * On_TouchUp can catch the release.
 */
using UnityEngine;

public class Scissors : DoctorInstrument {
	public Wobbly scissorLeft;
	public Wobbly scissorRight;

	bool cutting;
	private bool opened;

	public void StartCutting(float time){
		cutting = true;
		scissorLeft.time = scissorRight.time = time;
		scissorLeft.Wobble(true,true,true);
		scissorRight.Wobble(true,true,true);
	}
	public void StopCutting(){
		cutting = false;
		scissorLeft.Wobble(false,true,true);
		scissorRight.Wobble(false,true,true);
	}


    void Open(){
		StartCutting(0.125f);
	}



	public override void OnDragAfterReachedTarget(Gesture gesture){

		SwitchToPatientLayer(0);
		
		if(!opened){
			Open();
			AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
			opened = true;
		}

		if(opened){

			Grass grass = ExaminationController.instance.grass;

			grass.CutBladesCloseToPoint(transform.position);
		}
		
	}

	void Update(){
		if(opened){
			Grass grass = ExaminationController.instance.grass;

			// Reported only while dragging is on; ending the step turns it off.
			if(grass.isFullyCut && draggingSupportEnabled){
				ExaminationController.instance.OnInstrumentActionComplete(transform.position);
			}

			if(grass.isFullyCut && draggingSupportEnabled && (Input.touchCount < 1 && !Input.GetMouseButton(0))){
				SetDraggingSupportEnabled(false);
				StopCutting();

				ExaminationController.instance.OnInstrumentActionComplete(transform.position);

				ExaminationController.instance.SetNextExaminationStep();
				
			}
		}
	}



	public override void On_TouchUp(Gesture gesture){
		base.On_TouchUp(gesture);

		// && binds before ||, so this runs for the owning finger's gesture, or whenever no touch
		// remains.
		if(gesture != null && gesture.fingerIndex == fingerId || Input.touchCount < 1){

			Grass grass = ExaminationController.instance.grass;
			if(grass.isFullyCut){
				StopCutting();
			
				SetDraggingSupportEnabled(false);
				ExaminationController.instance.SetNextExaminationStep();
			}
		}

	}

}
