/*
 * Drives the forceps in two x-ray scenes, chosen by the controller's displayName. In
 * "xrayBoyBrokenRibs" it grabs the floating rib and sets it on the rib cage. In "xrayBoyTrombone"
 * it pulls out the cracked slide and drops it. ForcepsColliderHandler calls AttachTarget, which
 * parents the grabbed piece to the forceps. CompleteAction settles it and is started by
 * RibCageColliderHandler for the rib or by Update for the trombone. For the trombone, Update then
 * starts DropTarget once the touch ends, and both scenes finish in CompleteStep, which advances
 * the examination.
 */
using UnityEngine;
using System.Collections;

public class Forceps : DoctorInstrument {
	/// <summary>
	/// Set once the grab has settled: at once for the trombone, 0.5 s later for the rib.
	/// RibCageColliderHandler waits for it, and while it is false a touch-up bounces the forceps
	/// back to its default scale.
	/// </summary>
	[HideInInspector]
	public bool alreadyAttachedTarget;

	public AudioClip sfxPluckBone;

	/// <summary>
	/// World position of the forceps at the moment of the grab, taken after it is unparented.
	/// </summary>
	Vector3 offsetPosAtWhichPickedUpTarget;
	/// <summary>
	/// Time.time of the grab; Update compares against it to start the trombone's CompleteAction.
	/// </summary>
	private float attachTime;

	/// <summary>
	/// Latches the trombone's CompleteAction so Update starts that coroutine only once.
	/// </summary>
	private bool triggeredCompleteAction;
	/// <summary>
	/// Makes the body of AttachTarget run once, even if the trigger fires on several frames.
	/// </summary>
	private bool alreadyWentIntoAttachTarget;

	private bool firstTimeHere = true;

	/// <summary>
	/// Falls back to the controller's forcepsTarget so targetIn is set before the base handler and
	/// before On_TouchUp, which measures the drop distance to it.
	/// </summary>
	public override void On_TouchStart(Gesture gesture){
		if(!targetIn){
			targetIn = ExaminationController.instance.forcepsTarget;   
		}
		base.On_TouchStart(gesture);
	}



	public void AttachTarget(){
		if(alreadyWentIntoAttachTarget){
			//do nothing
		}else{
			alreadyWentIntoAttachTarget = true;
			if(alreadyAttachedTarget){
				//do nothing
			}else{
				// The rib scene plays a single clip, index 1, from the step's use list; the other
				// scene plays the whole list plus the pluck sound below.
				if(ExaminationController.instance.displayName == "xrayBoyBrokenRibs"){
					AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[1],false);
				}else{
					AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse,false);
				}
				attachTime = Time.time;
				if(ExaminationController.instance.displayName != "xrayBoyBrokenRibs"){
					AudioLib.instance.PlaySFX(sfxPluckBone,false);
				}
				AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
				transform.parent = null;
				offsetPosAtWhichPickedUpTarget = transform.position;
				if(ExaminationController.instance.displayName == "xrayBoyBrokenRibs"){
					// The rib becomes a child at a fixed local offset, so it follows every drag of
					// the forceps.
					ExaminationController.instance.floatingRib.transform.parent = transform;
					ExaminationController.instance.floatingRib.transform.localPosition = new Vector3(-1.802979f,0.600993f);
				}else if(ExaminationController.instance.displayName == "xrayBoyTrombone"){
					// The slide is parented under the forceps and tromBONE_OL_01 under the slide,
					// so dragging the forceps carries both pieces.
					ExaminationController.instance.tromBONE_OL_01.transform.parent = ExaminationController.instance.tromBONE_Slide_CRACKED.transform;
					ExaminationController.instance.tromBONE_Slide_CRACKED.transform.parent = transform;
				}


				// Turns the forceps and each sprite to the pose of the forceps on
				// instrumentTargets[1] over 0.4 s. Renderer i is matched to renderer i there, so
				// that target needs at least as many sprite renderers.
				if(ExaminationController.instance.displayName == "xrayBoyBrokenRibs" && !alreadyAttachedTarget){
					Utils.GetOrAddComponent<RotationTweenable>(gameObject).TweenZRotation(ExaminationController.instance.currentExaminationStep.instrumentTargets[1].gameObject.transform.localEulerAngles.z,0.4f,0,iTween.EaseType.easeOutExpo);
					for (int i = 0; i < spriteRenderers.Length; i++) {
						SpriteRenderer rend = spriteRenderers[i];
						Utils.GetOrAddComponent<RotationTweenable>(rend).TweenZRotation(ExaminationController.instance.currentExaminationStep.instrumentTargets[1].GetInstrumentByType(InstrumentType.Forceps).spriteRenderers[i].gameObject.transform.eulerAngles.z,0.4f,0,iTween.EaseType.easeOutExpo);
					}
				}

				// The trombone marks the grab as done at once so Update can start CompleteAction;
				// the rib is marked 0.5 s later. The Invoke finds SetAttachedTarget by its string
				// name, so renaming it breaks the call.
				if(ExaminationController.instance.displayName == "xrayBoyTrombone"){
					alreadyAttachedTarget = true;
				}else{
					Invoke("SetAttachedTarget",0.5f);
				}
			}
		}
		
	}


	void SetAttachedTarget(){
		alreadyAttachedTarget = true;
	}


	/// <summary>
	/// Trombone ending: turn the sprites back to the target pose, wait 0.6 s, release the slide as
	/// a dynamic body with its collider off, wait 0.5 s, then complete the step. The two blocks
	/// accept opposite displayName values, so at most one runs; if neither applies, CompleteStep
	/// runs at once.
	/// </summary>
	IEnumerator DropTarget(){

		if(ExaminationController.instance.tromBONE_Slide_CRACKED != null && ExaminationController.instance.displayName == "xrayBoyBrokenRibs" && ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep){
			if(!triggeredCompleteStep){
				for (int i = 0; i < spriteRenderers.Length; i++) {
					SpriteRenderer rend = spriteRenderers[i];
					Utils.GetOrAddComponent<RotationTweenable>(rend).TweenZRotation(ExaminationController.instance.currentExaminationStep.instrumentTargets[1].GetInstrumentByType(InstrumentType.Forceps).spriteRenderers[i].gameObject.transform.eulerAngles.z,1f,0,iTween.EaseType.easeOutExpo);
				}
			}
			// Set before the first wait so Update, which checks this flag, does not start a second
			// DropTarget on later frames.
			triggeredCompleteStep = true;
			yield return new WaitForSeconds(0.6f);

			ExaminationController.instance.tromBONE_Slide_CRACKED.transform.parent = null;
			// Clearing isKinematic hands the freed slide to the physics engine, and its collider
			// is turned off.
			ExaminationController.instance.tromBONE_Slide_CRACKED.GetComponent<Rigidbody2D>().isKinematic = false;
			ExaminationController.instance.tromBONE_Slide_CRACKED.GetComponent<Collider2D>().enabled = false;
			yield return new WaitForSeconds(0.5f);
		}


		if(ExaminationController.instance.tromBONE_Slide_CRACKED != null && ExaminationController.instance.displayName != "xrayBoyBrokenRibs" && ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep){
			if(!triggeredCompleteStep){
				for (int i = 0; i < spriteRenderers.Length; i++) {
					SpriteRenderer rend = spriteRenderers[i];
					Utils.GetOrAddComponent<RotationTweenable>(rend).TweenZRotation(ExaminationController.instance.currentExaminationStep.instrumentTargets[1].GetInstrumentByType(InstrumentType.Forceps).spriteRenderers[i].gameObject.transform.eulerAngles.z,1f,0,iTween.EaseType.easeOutExpo);
				}
			}
			triggeredCompleteStep = true;
			yield return new WaitForSeconds(0.6f);

			ExaminationController.instance.tromBONE_Slide_CRACKED.transform.parent = null;
			ExaminationController.instance.tromBONE_Slide_CRACKED.GetComponent<Rigidbody2D>().isKinematic = false;
			ExaminationController.instance.tromBONE_Slide_CRACKED.GetComponent<Collider2D>().enabled = false;
			yield return new WaitForSeconds(0.5f);
		}


		CompleteStep();
	}



	public override void OnDragAfterReachedTarget(Gesture gesture){
		// One-time setup: switch to the patient layer, clamp the broken bone outside the rib
		// scene, and stop any iTween on the forceps and its sprites so it no longer moves them
		// during the drag.
		if(firstTimeHere){
			SwitchToPatientLayer(0);

			if(ExaminationController.instance.displayName != "xrayBoyBrokenRibs"){
				ExaminationController.instance.AttachClampToBrokenBone();
			}

			firstTimeHere = false;

			iTween.Stop(gameObject);
			for (int i = 0; i < spriteRenderers.Length; i++) {
				SpriteRenderer rend = spriteRenderers[i];
				iTween.Stop(rend.gameObject);
			}
		}
		
		// attachTarget is filled lazily with this scene's piece. Outside the rib scene this calls
		// AttachClampToBrokenBone again, after the first-time block already did.
		if(!attachTarget){
			if(ExaminationController.instance.displayName == "xrayBoyBrokenRibs"){
				attachTarget = ExaminationController.instance.floatingRib.transform;
			}else{
				attachTarget = ExaminationController.instance.tromBONE_Slide_CRACKED.transform;
			}

			if(ExaminationController.instance.displayName != "xrayBoyBrokenRibs"){
				ExaminationController.instance.AttachClampToBrokenBone();
			}
		}

		float distance = Vector2.Distance(new Vector2(transform.position.x,transform.position.y) , new Vector2(attachTarget.position.x,attachTarget.position.y));
	}



	/// <summary>
	/// Turns the forceps onto instrumentTargets[1] and reports the action. It then places and
	/// releases the rib and completes the step, or, for the trombone, gives dragging back. Update
	/// passes a 1 s delay; RibCageColliderHandler passes none.
	/// </summary>
	public IEnumerator CompleteAction(float delay=0) {
		yield return new WaitForSeconds(delay);
		if(ExaminationController.instance.displayName != "xrayBoyBrokenRibs"){
			SetDraggingSupportEnabled(false);
		}

		
		if(ExaminationController.instance.displayName != "xrayBoyBrokenRibs"){
			Utils.GetOrAddComponent<RotationTweenable>(gameObject).TweenZRotation(ExaminationController.instance.currentExaminationStep.instrumentTargets[1].gameObject.transform.localEulerAngles.z,0.125f,0,iTween.EaseType.easeOutExpo);
			yield return new WaitForSeconds(0.2f);
		}


		// Rib scene: clip 2 plays, dragging locks, and the forceps moves onto the target over 0.25
		// s while each sprite turns over 1 s.
		if(ExaminationController.instance.displayName == "xrayBoyBrokenRibs"){

			AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[2],false);

			SetDraggingSupportEnabled(false);
			for (int i = 0; i < spriteRenderers.Length; i++) {
				SpriteRenderer rend = spriteRenderers[i];
				Utils.GetOrAddComponent<PositionTweenable>(gameObject).TweenXYPosition(ExaminationController.instance.currentExaminationStep.instrumentTargets[1].gameObject.transform, 0.25f);    
				Utils.GetOrAddComponent<RotationTweenable>(rend).TweenZRotation(ExaminationController.instance.currentExaminationStep.instrumentTargets[1].GetInstrumentByType(InstrumentType.Forceps).spriteRenderers[i].gameObject.transform.eulerAngles.z,1f,0,iTween.EaseType.easeOutExpo);
			}
		}


		yield return new WaitForSeconds(0.27f);

		if(ExaminationController.instance.displayName == "xrayBoyBrokenRibs"){
			FixRotationForPlacingRib();
		}

		ExaminationController.instance.OnInstrumentActionComplete();

		yield return new WaitForSeconds(0.1f);

		// Rib release: stop its tween, unparent it, set a neutral face, turn off its collider, and
		// snap it to its resting pose with FixRibPosition.
		if(ExaminationController.instance.displayName == "xrayBoyBrokenRibs"){
			iTween.Stop(ExaminationController.instance.floatingRib.gameObject);
			ExaminationController.instance.floatingRib.transform.parent = null;

			ExaminationController.instance.floatingRib.SetFace(FaceControl.Face.Neutral,false);

			Collider2D floatingRibCollider = ExaminationController.instance.floatingRib.gameObject.GetComponent<Collider2D>();
			if(floatingRibCollider != null){
				floatingRibCollider.enabled = false;
			}

			ExaminationController.instance.allowContinuingAnimExecution = false;


			FixRibPosition();


			CompleteStep();
		}



		// Only the trombone reaches here with triggeredCompleteStep still false. Dragging is
		// re-enabled, and the saved position is written back so the forceps stays where the action
		// left it.
		if(!triggeredCompleteStep){
			//pegging
			Vector3 storedPos = transform.position;

			SetDraggingSupportEnabled(true);

			transform.position = storedPos;
		}
		
		// Lets Update start DropTarget for the trombone on the next release.
		instrumentActionCompleted = true;
	}


	/// <summary>
	/// Fixed z angle the forceps holds when the rib is set down.
	/// </summary>
	void FixRotationForPlacingRib(){
		transform.localEulerAngles = new Vector3(0,0,48.70001f);
	}

	/// <summary>
	/// Tweens on the rib and forceps are stopped first so none moves them after the snap to a fixed
	/// world position and angle.
	/// </summary>
	void FixRibPosition(){
		FixRotationForPlacingRib();

		iTween.Stop(ExaminationController.instance.floatingRib.gameObject);
		iTween.Stop(gameObject);
		ExaminationController.instance.floatingRib.gameObject.transform.parent = null;
		ExaminationController.instance.floatingRib.gameObject.transform.position = new Vector3(-0.73f,-2.46f,0);
		ExaminationController.instance.floatingRib.gameObject.transform.eulerAngles = new Vector3(0,0,357.1416f);
	}





	public override void On_TouchUp(Gesture gesture){
		if(gesture.fingerIndex == fingerId){
			if(!alreadyAttachedTarget){
				ScaleToDefaultScaleWithBounce();
			}

			draggedInstrumentThisTouch = false;
			fingerId = -1;

			// A drag ending within 0.155 units of targetIn leaves the forceps in place as having
			// reached it: 0.1 units away counts, 0.2 does not.
			if(ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep && checkAgainOnTouchEnd){
				checkAgainOnTouchEnd = false;
				Vector3 posAtWhichDraggingEnded = transform.position;
				float distance = Vector2.Distance(new Vector2(posAtWhichDraggingEnded.x,transform.position.y) , new Vector2(targetIn.position.x,targetIn.position.y));
				if(distance < 0.155f){
					if(!canBeDraggedWhenTargeReached){
						SetDraggingSupportEnabled(false);
					}
					
					ExaminationController.instance.currentInstrument.transform.parent = null;
					alreadyStoppedDraggingOnTargetInReached = true;
					hasReachedInPosition = true;
				}

				// Runs whether or not the distance check passed: a forceps that can't be dragged
				// at its target and holds nothing resumes the controller's waiting animation.
				if(!canBeDraggedWhenTargeReached && !alreadyAttachedTarget){
					ExaminationController.instance.allowContinuingAnimExecution = true;
					ExaminationController.instance.ContinueWaitingAction();
				}
			}
		}

	}






	private void Update() {
		// On the frame after the grab, Time.time already exceeds attachTime, or no touch or mouse
		// button is down on the grab frame itself. So CompleteAction starts then, and its 1 s
		// delay sets the pace: a grab at t = 3.00 begins the turn near t = 4.0.
		if(alreadyAttachedTarget && !triggeredCompleteAction && ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep && ExaminationController.instance.displayName == "xrayBoyTrombone"){
			if(Time.time > attachTime || ((Input.touchCount < 1 && !Input.GetMouseButton(0)))){
				triggeredCompleteAction = true;
				StartCoroutine(CompleteAction(1f));
			}
		}

		// After the action, releasing the touch or touching the tray starts DropTarget in the
		// trombone scene. DropTarget sets triggeredCompleteStep before its first wait, so only one
		// starts.
		if(ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep && instrumentActionCompleted && !triggeredCompleteStep){
			if((Input.touchCount < 1 && !Input.GetMouseButton(0)) || touchingTray){
				if(ExaminationController.instance.displayName == "xrayBoyTrombone"){
					StartCoroutine(DropTarget());
				}
			}
		}

	}

	/// <summary>
	/// Ends the forceps step: dragging goes off, the flag is set, the rib snaps to its final pose
	/// in the rib scene, and the controller moves on.
	/// </summary>
	void CompleteStep(){
		SetDraggingSupportEnabled(false);
		triggeredCompleteStep = true;
		if(ExaminationController.instance.displayName == "xrayBoyBrokenRibs"){
			iTween.Stop(ExaminationController.instance.floatingRib.gameObject);
			FixRibPosition();
		}
		ExaminationController.instance.SetNextExaminationStep();
	}

}
