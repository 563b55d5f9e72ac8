/*
 * Makes a tray instrument draggable by touch toward a target on the patient and reports progress
 * to ExaminationController. SetDraggingSupportEnabled attaches the EasyTouch handlers.
 * On_TouchStart claims the finger, stores the grab offset and enlarges the instrument; On_Drag
 * moves it and tests its distance to targetIn; On_TouchUp shrinks it back and repeats a deferred
 * distance test. Arrival sets hasReachedInPosition and either ends dragging and lets the
 * examination continue its waiting action, or keeps dragging until the next step is reached.
 * fingerId, deltaPosition and the reach flags are shared by these handlers.
 */
using UnityEngine;
using System.Collections;

public class DoctorInstrument : MonoBehaviour {


	public InstrumentType instrumentType;



	/// <summary>
	/// The point the instrument is dragged to; distances to it ignore z. When it is null, dragging
	/// only moves the instrument.
	/// </summary>
	public Transform targetIn;
	
	public Transform dragScaleContainer;
	
	public Wobbly enticeRotationController;

	[HideInInspector]
	public float instrumentUsageCompletedAtTime;


	public bool useStandardInstrumentInteractionSupport = true;

	/// <summary>
	/// When true, arrival keeps dragging enabled and the step advances once the instrument is
	/// within 0.25 of targetIn. When false, arrival ends dragging and continues the waiting action.
	/// </summary>
	public bool canBeDraggedWhenTargeReached = false;
	public bool scaleSmallOnTargetReached = true;

	/// <summary>
	/// Outer radius: inside it, a drag arrives at once if triggerTargetReachedInLargerDistance is
	/// set, and otherwise only inside distanceToTriggerReachedInPosition.
	/// </summary>
	public float distanceToTriggerTargetReached = 1.5f;
	
	public bool triggerTargetReachedInLargerDistance = false;
	public float distanceToTriggerReachedInPosition = 0.155f;

	public bool settingSwitchToPatientLayerOnDragStart = false;


	public bool settingPlayInstrumentInUseSFXWhenReachingInPosition = false;

	private bool _hasReachedInPosition = false;
	[HideInInspector] 
	public bool alreadyStoppedDraggingOnTargetInReached = false;
	
	

	[HideInInspector] 
	public bool alreadySpawnedInteractionParticles = false;
	
	[HideInInspector] 
	public bool draggedInstrumentThisTouch= false;

	

	
	
	public Transform attachTarget;
	
	[HideInInspector] 
	public bool attachedTarget= false; 
	
	[HideInInspector]
	public bool instrumentActionCompleted =false;

	[HideInInspector]
	public bool triggeredCompleteStep = false;
	
	[HideInInspector]	
	public bool checkAgainOnTouchEnd = false;
	
	
	
	public SpriteRenderer[] spriteRenderers;
	
	public Animator sparkles;
	
	Vector3 spawnLocalEulerAngles = Vector3.zero;

	GameObject selfDestructParticles;
	

	
	bool ScaleToLargeScaleAlreadyTriggered = false;
	
	
	[HideInInspector] 
	public bool draggingSupportEnabled = false;
	

	/// <summary>
	/// Zero means no override; any other value is the sorting order passed to SwitchToPatientLayer
	/// while dragging toward the target.
	/// </summary>
	public int overrideSortingOrderWhileDraggingToTarget;
	

	
	[HideInInspector] 
	public bool alreadyTriggeredNextStepAfterDoneWithThis = false;
	
	float angleBeforeWobbling;
	
	Vector2 spawnPosition = Vector2.zero;
	
	public bool stayInSceneWhenSwitchingInstruments;
	
	

	
	
	bool _used = false;
	public bool used {
		get {
			return this._used;
		}
		set {
			this._used = value;
		}
	}
	
	public bool hasReachedInPosition {
		get {
			return this._hasReachedInPosition;
		}
		set {
			this._hasReachedInPosition = value;
			// Setting it to true shrinks the instrument without a bounce when
			// scaleSmallOnTargetReached is set.
			if(this._hasReachedInPosition && scaleSmallOnTargetReached) {
				ScaleSmallIfNeeded(
					false
				);
				
			}	
		}
	}
	
	[HideInInspector]
	public bool touchingTray {
		get {
			var trayTransform =ExaminationController.instance.tray.gameObject.transform;
			var distanceToTray = Vector2.Distance(new Vector2(transform.position.x,transform.position.y),new Vector2(trayTransform.position.x,trayTransform.position.y));
			// Counts as touching when within 0.9 world units in x and y.
			return distanceToTray < 0.9f;
		}
	}
	

	
	Vector2 _positionOnTray = Vector2.zero;
	public Vector2 positionOnTray {
		get {
			return this._positionOnTray;
		}
		set {
			this._positionOnTray = value;
		}
	}
	
	
	
	void OnEnable () {
		if(sparkles) {
			sparkles.gameObject.SetActive(false);
		}


		spawnPosition = transform.position;
		// A zero value counts as unset, so the position from the first enable is kept as the tray
		// slot.
		if(positionOnTray==Vector2.zero) {
			positionOnTray = spawnPosition;
		}

		
		

		

	}
	
	bool stoppingEnticeRotationForTheFirstTime = true;
	
	public void Shake () {
		if(enticeRotationController) {
			angleBeforeWobbling = enticeRotationController.transform.localEulerAngles.z;
			// Saves the current angle for StopEnticeRotation and sets the wobble time to a quarter
			// of the pick-up wait.
			enticeRotationController.time = GameSettings.waitForUserToPickUpInstrumentDuration/4.0f;
			enticeRotationController.Wobble(true,true,true);
		}
	}
	
	public void StopEnticeRotation () {
		if(enticeRotationController) {
			enticeRotationController.Wobble(false,true,true);
			
			// Only the first stop rotates this object back to the z angle saved by Shake; later
			// stops just end the wobble.
			if(stoppingEnticeRotationForTheFirstTime) {
				stoppingEnticeRotationForTheFirstTime = false;
				iTween.RotateTo(gameObject, iTween.Hash("z",angleBeforeWobbling, "time", GameSettings.waitForUserToPickUpInstrumentDuration/4.0f, "easetype", iTween.EaseType.easeInOutSine, "islocal", true));
			}
		}
	}
	
	
	
	public void ShowSparkles (bool shouldShow) {
		if(sparkles) {
			sparkles.gameObject.SetActive(shouldShow);
		}
	}
	
	public void Unlink () {
		transform.parent = null;
	}

	
	public void Clear() {
		Debug.Log("Clear()");

		gameObject.SetActive(false);
	}
	
	
	public Vector3 deltaPosition = Vector2.zero;
	public int fingerId = -1;
	

	public void SwitchToPatientLayer (int overrideOrder = 0) {
		string layerName = "patient_1";
		if(ExaminationController.instance.patientType == PatientType.OutsideProblemsGirl) {
			layerName = "patient_3";
		}
		
		for (int i = 0; i < spriteRenderers.Length; i++) {
			spriteRenderers[i].sortingLayerName = layerName;
			
			// A non-zero order gives the renderers descending orders; for example, 50 with three
			// renderers yields 50, 49 and 48. Zero leaves their orders unchanged.
			if(overrideOrder!=0) {
				spriteRenderers[i].sortingOrder = overrideOrder - i;
			}
		}
	} 
	
	public void SwitchToTrayLayer () {
		for (int i = 0; i < spriteRenderers.Length; i++) {
			spriteRenderers[i].sortingLayerName = "DoctorTray";
		}
	}
	
	
	
	public void SetDraggingSupportEnabled (bool shouldBeEnabled) {
		draggingSupportEnabled = shouldBeEnabled;
		
		// Handlers attach only when enabling with standard support. In every other case, including
		// enabling without it, they are detached while the flag still records the request. The
		// events are static, so enabling twice attaches each handler twice.
		if(shouldBeEnabled && useStandardInstrumentInteractionSupport) {
			EasyTouch.On_TouchStart += On_TouchStart;
			EasyTouch.On_TouchUp += On_TouchUp;
			EasyTouch.On_Swipe += On_Swipe;
			EasyTouch.On_Drag += On_Drag;
			EasyTouch.On_DoubleTap += On_DoubleTap; 
		}else{
			EasyTouch.On_TouchStart -= On_TouchStart;
			EasyTouch.On_TouchUp -= On_TouchUp;
			EasyTouch.On_Swipe -= On_Swipe;
			EasyTouch.On_Drag -= On_Drag;
			EasyTouch.On_DoubleTap -= On_DoubleTap; 
		}
	}

	void OnDestroy () {
		// Detaches from the static EasyTouch events so they stop calling into a destroyed
		// instrument.
		SetDraggingSupportEnabled(false);
	}
	
	//////////// DRAG LOGIC /////////////
	
	public virtual void On_Drag(Gesture gesture){
		if(ControllerUI.instance!=null && ControllerUI.instance.isInModeSelection) return;
		// Once in place, an instrument that can't be dragged after arrival answers any drag by
		// detaching its handlers.
		if(this.hasReachedInPosition && this.canBeDraggedWhenTargeReached == false) {
			SetDraggingSupportEnabled(false);
			return;
		}

		if(targetIn!=null) {
			var distanceToTarget = Vector2.Distance(new Vector2(transform.position.x,transform.position.y),new Vector2(targetIn.position.x,targetIn.position.y));
			// Within 3.155 of the target, the instrument draws on the patient layer; this is
			// checked on every drag, whichever finger it comes from.
			if(distanceToTarget < 3.155f) {
				SwitchToPatientLayer();
			}
		}
		
		// Moves only when the touched object belongs to this instrument and the finger is the one
		// claimed in On_TouchStart or InitTouch.
		if(gesture!=null && gesture.pickedObject !=null && gesture.pickedObject.transform.IsChildOf(gameObject.transform) && this.fingerId == gesture.fingerIndex) {
			
			draggedInstrumentThisTouch = true;
			
			if(settingSwitchToPatientLayerOnDragStart) {
				SwitchToPatientLayer();
			}
			
			
			Vector3 position = gesture.GetTouchToWorldPoint(gesture.pickedObject.transform.position ); 
			// Subtracting the grab offset keeps the touched point under the finger instead of
			// jumping the pivot to it.
			transform.position = position - deltaPosition;
			
			ExaminationController.instance.userStartedDraggingInstrumentFromTray = true;

			// The patient's eyes follow ExaminationController.currentInstrument; the gaze height
			// and offset are set only when that target changes.
			if(ExaminationController.instance.patient.eyesTarget != ExaminationController.instance.currentInstrument.transform) {
				ExaminationController.instance.patient.eyesTarget = ExaminationController.instance.currentInstrument.transform;
				ExaminationController.instance.patient.eyeBallHeight = 0.26f;
				ExaminationController.instance.patient.eyesTargetOffset = new Vector3(-0.52f,-2.5f,0.00f); 
			}

			if(targetIn) {
				if(!this.alreadyStoppedDraggingOnTargetInReached || this.canBeDraggedWhenTargeReached == true) {
					if(overrideSortingOrderWhileDraggingToTarget!=0) {
						SwitchToPatientLayer(overrideSortingOrderWhileDraggingToTarget);
					}
					
					
					if(!this.alreadyStoppedDraggingOnTargetInReached && !this.hasReachedInPosition) {
						var dist = Vector2.Distance(new Vector2(transform.position.x,transform.position.y),new Vector2(targetIn.position.x,targetIn.position.y));
						// With the defaults 1.5 and 0.155: at 0.1 the instrument arrives. At 1.0
						// it arrives only if triggerTargetReachedInLargerDistance is set. At 1.0
						// without that flag, or at 2.0, an instrument that stops at the target
						// defers the test to touch up.
						if( dist < distanceToTriggerTargetReached) {
							if(dist < distanceToTriggerReachedInPosition || triggerTargetReachedInLargerDistance) {
								if(!canBeDraggedWhenTargeReached) {
									SetDraggingSupportEnabled(false);
								}


								ExaminationController.instance.currentInstrument.transform.parent = null;	
								
								alreadyStoppedDraggingOnTargetInReached = true;
								checkAgainOnTouchEnd = false;
								
								// The setter shrinks the instrument when scaleSmallOnTargetReached
								// is set.
								hasReachedInPosition = true;
								if(settingPlayInstrumentInUseSFXWhenReachingInPosition) {
									AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse, false);
								}
								
								// Only an instrument that stops at the target releases the
								// examination's waiting action here.
								if(this.canBeDraggedWhenTargeReached == false) { 
									ExaminationController.instance.allowContinuingAnimExecution = true;
									ExaminationController.instance.ContinueWaitingAction();
								}
							}else{
								if(this.canBeDraggedWhenTargeReached == false) {
									checkAgainOnTouchEnd = true;
								}
							}
						}else{
							if(this.canBeDraggedWhenTargeReached == false) {
							checkAgainOnTouchEnd = true;
							}
						}
					} else {
						
						// Already in place, a draggable instrument keeps being tested for its
						// final drop point.
						if(this.canBeDraggedWhenTargeReached) {
							OnDragAfterReachedTarget(gesture);
						}
					}
					
				}
			}
		}

	}
	
	public virtual void OnDragAfterReachedTarget(Gesture gesture) {
		if(ControllerUI.instance!=null && ControllerUI.instance.isInModeSelection) return;
		Debug.Log("OnDragAfterReachedTarget()");
		
		SwitchToPatientLayer();
		
		var dist = Vector2.Distance(new Vector2(transform.position.x,transform.position.y),new Vector2(targetIn.position.x,targetIn.position.y));
		// Closer than 0.25 ends dragging and moves the examination to its next step; until then,
		// each further drag repeats the check.
		if(dist < 0.25f) {
			SetDraggingSupportEnabled(false);
			ExaminationController.instance.SetNextExaminationStep();
		}
		
	}


	void On_Swipe (Gesture gesture) {
		if(this.fingerId == gesture.fingerIndex) {
		  	// Follows the claimed finger without checking the touched object, using the
		  	// instrument's own position as the depth reference.
		  	Vector3 position = gesture.GetTouchToWorldPoint(transform.position);
		  	transform.position = position - deltaPosition;
		}
	} 
	
	public virtual void On_TouchStart(Gesture gesture){
		
		// Reset before the mode-selection check so each touch starts with no drag recorded.
		draggedInstrumentThisTouch = false;
		if(ControllerUI.instance!=null && ControllerUI.instance.isInModeSelection) return;		
		if(gameObject && gesture.pickedObject != null && gesture.pickedObject.transform.IsChildOf(gameObject.transform)) {

			StopEnticeRotation();
			
			Vector3 touchP0 = gesture.GetTouchToWorldPoint(5f);
			if(selfDestructParticles==null && DoctorGameEngine.instance) {
				selfDestructParticles = DoctorGameEngine.instance.selfDestructSparkles;
			}
			
			Debug.Log("onTouchStart(),currentToolAnimStepInde:"+ExaminationController.instance.currentToolAnimStepIndex);
			// Claims this finger; drag, swipe and touch-up events from other fingers are ignored.
			fingerId = gesture.fingerIndex;			
			
			
			// Both branches mark that the user acted in this step. Before arrival, the touch stops
			// the current waiting action; after arrival, an instrument that stops at the target
			// lets the waiting action continue.
			if(ExaminationController.instance.currentToolAnimStepIndex==0) {
				ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep = true;
				//check if currently waiting for first tap, and if so, end waiting
				if(!this.alreadyStoppedDraggingOnTargetInReached && !this.hasReachedInPosition) {
					ExaminationController.instance.StopCurrentWaitingAction();	
				}
				
				if(this.canBeDraggedWhenTargeReached == false && this.hasReachedInPosition==true) {
				
					ExaminationController.instance.allowContinuingAnimExecution = true;
					ExaminationController.instance.ContinueWaitingAction();
				}
				
			}else{
				
				StopEnticeRotation();
				ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep = true;
				if(!this.alreadyStoppedDraggingOnTargetInReached  && !this.hasReachedInPosition) {
					ExaminationController.instance.StopCurrentWaitingAction();
				}else if(this.canBeDraggedWhenTargeReached == false && this.hasReachedInPosition==true) {
					
					ExaminationController.instance.allowContinuingAnimExecution = true;
					ExaminationController.instance.ContinueWaitingAction();
				}
			}
			
			Vector3 position = gesture.GetTouchToWorldPoint(gesture.pickedObject.transform.position );
			// Offset between the touch point and the instrument, subtracted on each drag.
			deltaPosition = position - transform.position;
			
			
			// Detached so that it moves in world space apart from its former parent.
			transform.parent = null;
			
			alreadySpawnedInteractionParticles = true;	
			// The flag in ScaleToLargeScale keeps repeated touches from restarting the grow tween.
			ScaleToLargeScale();
		}
	}
	
	public virtual void On_TouchUp(Gesture gesture){
			// Only the finger that claimed the instrument ends the touch; setting fingerId to -1
			// frees it.
			if(gesture.fingerIndex==fingerId) {
				ScaleToDefaultScaleWithBounce();
				draggedInstrumentThisTouch=false;
				fingerId = -1;
				
				if(checkAgainOnTouchEnd) {
					checkAgainOnTouchEnd = false;
					
					var dist = Vector2.Distance(new Vector2(transform.position.x,transform.position.y),new Vector2(targetIn.position.x,targetIn.position.y));
					// The deferred test uses a fixed 0.155 rather than
					// distanceToTriggerReachedInPosition, and unlike On_Drag it plays no sound.
					if(dist < 0.155f) {
						if(!canBeDraggedWhenTargeReached) {
							SetDraggingSupportEnabled(false);
						}

						ExaminationController.instance.currentInstrument.transform.parent = null;	
						
						alreadyStoppedDraggingOnTargetInReached = true;
						hasReachedInPosition = true;

						
					}
					
					// An instrument that stops at the target continues the waiting action on
					// release, whether or not it arrived.
					if(this.canBeDraggedWhenTargeReached == false) {
						ExaminationController.instance.allowContinuingAnimExecution = true;
						ExaminationController.instance.ContinueWaitingAction();
					}
				}
			}
	}
	
	public void InitTouch(int fingerIndex) {
		// Claims a finger without a touch start, so drags from that finger move the instrument
		// with the stored deltaPosition.
		fingerId = fingerIndex;
		// The finger number shows on the instrument's TextMesh label, where it has one.
		textMesh = GetComponentInChildren<TextMesh>();
		if(textMesh != null) textMesh.text = fingerId.ToString();
	}
	
	TextMesh textMesh;
	
	void On_DoubleTap(Gesture gesture) {
		if(gesture.pickedObject != null && gesture.pickedObject.transform.IsChildOf(gameObject.transform)) {
		}
	}
	
	
	void Start() {
		if(DoctorGameEngine.instance) {
			// On_TouchStart fetches the same prefab again if the engine was not found here.
			selfDestructParticles = DoctorGameEngine.instance.selfDestructSparkles;
		}	
	}



	/// <summary>
	/// Scale of dragScaleContainer before the first grab. Zero means it has not been captured yet,
	/// and every scale method captures it lazily.
	/// </summary>
	public Vector3 _initialScale = Vector3.zero;
	/// <summary>
	/// Returns true only when the container is wider than its captured scale, and then starts the
	/// shrink; before any capture it returns false.
	/// </summary>
	public bool ScaleSmallIfNeeded (bool withBounce = true) {
		var scaled = false;
			if(_initialScale != Vector3.zero) {
				if(dragScaleContainer.localScale.x > _initialScale.x) {
				
					scaled = true;
					if(withBounce) {
						ScaleToDefaultScaleWithBounce ();
					}else{
						ScaleToDefaultScaleSmoothly();
					}
				}
			}
		return scaled;
	}
	
	void ScaleToLargeScale () {
		// Guarded so the grow tween starts once per grab; both shrink methods clear the flag.
		if(ScaleToLargeScaleAlreadyTriggered) return;
		ScaleToLargeScaleAlreadyTriggered = true;
		
		StopEnticeRotation();
		
		// Cancels a running drop tween so the two tweens don't run at once.
		iTween.StopByName(dragScaleContainer.gameObject, "scaleDownOnDrop");
		if(_initialScale == Vector3.zero) {
			_initialScale = dragScaleContainer.localScale;
		}
		
		// Grows x and y by 1.25 over 0.25 s, for example from 0.8 to 1.0, with z held at 1.
		iTween.ScaleTo(dragScaleContainer.gameObject, iTween.Hash("name","scaleUpOnGrab","scale", new Vector3(1.25f*_initialScale.x,1.25f*_initialScale.y,1.00f),"isLocal",false,"time",0.25f,"easetype",iTween.EaseType.easeInOutBounce));
		
	}
	
	public void ScaleToDefaultScaleWithBounce () {
		// Cancels the grow tween, then eases x and y back to the captured scale over 0.5 s with a
		// bounce.
		if(ScaleToLargeScaleAlreadyTriggered) {
			iTween.StopByName(dragScaleContainer.gameObject, "scaleUpOnGrab");
		}
		ScaleToLargeScaleAlreadyTriggered = false;
		if(_initialScale == Vector3.zero) {
			_initialScale = dragScaleContainer.localScale;
		}
		
		System.Collections.Hashtable hash = new System.Collections.Hashtable();
		hash.Add("name","scaleDownOnDrop");
		hash.Add("isLocal",false);
		hash.Add("scale", new Vector3(_initialScale.x,_initialScale.y,1.00f));
		hash.Add("time",0.5f);
		hash.Add("easetype",iTween.EaseType.easeOutBounce);
		iTween.ScaleTo(dragScaleContainer.gameObject, hash);
		
	}
	
	/// <summary>
	/// Same as ScaleToDefaultScaleWithBounce but with a smooth ease; the hasReachedInPosition
	/// setter reaches it through ScaleSmallIfNeeded.
	/// </summary>
	void ScaleToDefaultScaleSmoothly () {
		if(ScaleToLargeScaleAlreadyTriggered) {
			iTween.StopByName(dragScaleContainer.gameObject, "scaleUpOnGrab");
		}
		ScaleToLargeScaleAlreadyTriggered = false;
		if(_initialScale == Vector3.zero) {
			_initialScale = dragScaleContainer.localScale;
		}
		
		System.Collections.Hashtable hash = new System.Collections.Hashtable();
		hash.Add("name","scaleDownOnDrop");
		hash.Add("isLocal",false);
		hash.Add("scale", new Vector3(_initialScale.x,_initialScale.y,1.00f));
		hash.Add("time",0.5f);
		hash.Add("easetype",iTween.EaseType.easeInOutQuad);
		iTween.ScaleTo(dragScaleContainer.gameObject, hash);
		
	}
	
	
}
