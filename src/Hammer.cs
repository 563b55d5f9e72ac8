/*
 * Hammers the trombone bone. HammerColliderHandler calls Open on contact, which starts a wobble
 * and records the first contact time. One second later, Update reports the action and cracks the
 * bone once. After that, lifting the finger while dragging is still on closes the step and
 * advances the examination.
 */
using UnityEngine;

public class Hammer : DoctorInstrument {
	public Wobbly hammerWobbly;
	bool hammering;
	private bool opened;

	private float startActionByDragOffsetTime;

	public void StartDragHammering(float time){
		hammering = true;
		hammerWobbly.time = time;
		hammerWobbly.Wobble(true,true,true);
	}

    public void StopDragHammering(){
		hammering = false;
		hammerWobbly.Wobble(false,true,true);
	}


    public void Open(){
		if(!opened){
			startActionByDragOffsetTime = Time.time;
			opened = true;
		}

		StartDragHammering(0.125f);
	}



	public override void OnDragAfterReachedTarget(Gesture gesture){
		SwitchToPatientLayer(0);

		if(!opened){
			iTween.Stop(gameObject);
			iTween.Stop(hammerWobbly.gameObject);
		}
	}

	void Update(){
		if(opened){
			if(Time.time > startActionByDragOffsetTime + 1 && !instrumentActionCompleted){
				ExaminationController.instance.OnInstrumentActionComplete(transform.position);
				ExaminationController.instance.CrackTheBone();

				StopDragHammering();
				instrumentActionCompleted = true;
			}

			// Turning dragging off inside this block keeps it from running again on later frames.
			if(Time.time > startActionByDragOffsetTime + 1 && draggingSupportEnabled && (Input.touchCount < 1 && !Input.GetMouseButton(0))){
				SetDraggingSupportEnabled(false);
				
				StopDragHammering();

				ExaminationController.instance.OnInstrumentActionComplete(transform.position);

				ExaminationController.instance.SetNextExaminationStep();
				
			}
		}
	}


	/// <summary>
	/// Once the action is complete, touch-ups no longer reach the base handler.
	/// </summary>
	public override void On_TouchUp(Gesture gesture){
		if(!instrumentActionCompleted){
			base.On_TouchUp(gesture);
		}
	}

}
