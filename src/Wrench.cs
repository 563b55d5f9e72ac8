/*
 * Turns the wrench like a crank once it has reached its target. Each drag aims the wrench, the
 * hose handle and its shadow at the finger, and the signed turn since the last drag drives the
 * crank sound, a water-flow percentage and a turning-time counter. Clockwise turns lower the flow
 * and counterclockwise turns raise it; the ExaminationController's water runs while the flow is
 * above zero. After more than 4 s of turning in total, the step ends once.
 */
using UnityEngine;

public class Wrench : DoctorInstrument
{
    public Wobbly wrench;
    public AudioClip crankLoop;
    float aimAngle;
    
    public Transform hoseHandle;
    public Transform hoseHandleShadow;

    /// <summary>
    /// Seconds of turning, counted across all drags of the step in either direction; above 4, the
    /// step completes.
    /// </summary>
    private float rotatedDuration;

        	/// <summary>
        	/// Reset by On_TouchUp, so the first drag of each touch stops the tween and the spin
        	/// once.
        	/// </summary>
        	bool firstDragSinceTouchAfterTargetReached = true;

    /// <summary>
    /// Kept between -100 and 100; the water runs while it is above zero.
    /// </summary>
    private float waterFlowPercentage = 100f;
    
    
    public void StartSpinning()
    {
        wrench.Wobble(true,true,true);
        SwitchToPatientLayer();
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse);
    }
    
    public void StopSpinning()
    {
        wrench.Wobble(false,true,true);
        AudioLib.instance.StopLoopingSFX();
    }

    public override void OnDragAfterReachedTarget(Gesture gesture)
    {


            if(firstDragSinceTouchAfterTargetReached)
            {
                gameObject.iTween().Stop();
                       SwitchToPatientLayer();
                       
                        StopSpinning();
                
                firstDragSinceTouchAfterTargetReached = false;
            }

    		// The world point under the finger; the wrench aims from its own position toward it.
    		Vector3 newPositionInTouchArea = gesture.GetTouchToWorldPoint(gesture.pickedObject.transform.position);

            
            
            Vector3 distance = newPositionInTouchArea - transform.position;
            
            aimAngle = Mathf.Atan2(distance.y, distance.x);
            
            // Atan2 returns -π..π; adding 2π maps the angle to 0..2π, so -90 degrees becomes 270.
            if(aimAngle < 0)
            {
                  aimAngle = (2 * Mathf.PI) + aimAngle;   
            }
            
            // Read before the new heading is written, so it holds the previous drag's heading.
            float oldAngle = transform.eulerAngles.z;
            float currentAngle = aimAngle* Mathf.Rad2Deg;
					
            transform.eulerAngles = new Vector3(0,0,currentAngle);


            hoseHandle.transform.eulerAngles = new Vector3(0,0,currentAngle);
            hoseHandleShadow.transform.eulerAngles = new Vector3(0,0,currentAngle);
            

                        // The turn since the last drag event, in degrees from -180 to 180, so a
                        // small drag across the zero heading stays small.
                        float turn = Mathf.DeltaAngle(currentAngle, oldAngle);
                        // A positive turn means the heading decreased, which is clockwise about z;
                        // for example, going from 10 to 350 degrees gives a turn of 20, which
                        // counts as clockwise.
                        bool isClockwise = Mathf.Sin(turn * Mathf.Deg2Rad) > 0;
            
                            // Movement within the same whole degree counts as clockwise.
                            if(Mathf.FloorToInt(oldAngle) == Mathf.FloorToInt(currentAngle))
                            {
                                isClockwise = true;
                            }
            

            
                       // The crank sound plays only for turns over 2 degrees per drag, at volume
                       // turn/10 clamped to 0..2, so 15 degrees gives 1.5; smaller turns stop it.
                       if(Mathf.Abs(turn) > 2)
					   {
                            if(UserSettings.sfxEnabled)
                            {
	                            if(!DoctorAudioManager.instance.sourceSFXLooped.isPlaying)
	                            {
	                            AudioLib.instance.PlaySFX(crankLoop,true);
	                            }
	                            DoctorAudioManager.instance.sourceSFXLooped.volume = Mathf.Clamp(Mathf.Abs(turn) / 10,0,2f);
                            }
 
                       }
                       else
                       {
                            if(DoctorAudioManager.instance.sourceSFXLooped.isPlaying)
                            {
                                AudioLib.instance.StopLoopingSFX();
                            }
                       }
                       
                      // Turns under 0.1 degree neither add time nor change the flow.
                      if(Mathf.Abs(turn) > 0.1f)
                      {
                          rotatedDuration += Time.deltaTime;
                          
                            if(isClockwise)
                            {
                        // Clockwise drains 100 points per second of frame time, so from 100 the
                        // water stops after about a second of turning; counterclockwise refills at
                        // half that rate.
                        waterFlowPercentage = Mathf.Clamp(waterFlowPercentage - 100f*Time.deltaTime ,-100f,100f);
                            }
                        else
                        {
                        waterFlowPercentage = Mathf.Clamp(waterFlowPercentage + 50f*Time.deltaTime ,-100f,100f);
                            
                        }
                      }
                      
                      
                      if(!triggeredCompleteStep)
                      {
                      // Skipped after completion, so the false set at the end stays in place.
                      ExaminationController.instance.SetWaterflowEnabled(waterFlowPercentage > 0);
                      }
                      
                      // rotatedDuration grows by frame time only on drags that turned, so it
                      // measures turning time, not angle.
                      if(rotatedDuration > 4f)
                      {
                          if(!triggeredCompleteStep)
                          {
                          triggeredCompleteStep = true;
                          
                        // The volume goes back to 1 before the loop stops, replacing the
                        // drag-driven value.
                        DoctorAudioManager.instance.sourceSFXLooped.volume = 1;
                          
                        AudioLib.instance.StopLoopingSFX();
						SetDraggingSupportEnabled(false);
                        ExaminationController.instance.SetWaterflowEnabled(false);
						ExaminationController.instance.SetNextExaminationStep();
                          }
					}    
            Debug.Log("isClockwise? :" + isClockwise + ",currentAngle:" + oldAngle + ",targetAngle:" + currentAngle + ",waterFlowPercentage:" + waterFlowPercentage + ",rotatedDuration:" + rotatedDuration);
    		
    }

    public override void On_TouchUp(Gesture gesture)
	{
		base.On_TouchUp(gesture);
		// Releasing with the flow above 90 drops it to 40, so the next touch turns the water off
		// after 0.4 s of clockwise turning.
		if(waterFlowPercentage > 90)
		{
		  waterFlowPercentage = 40f;
		}
                        AudioLib.instance.StopLoopingSFX();
            firstDragSinceTouchAfterTargetReached = true;
	}

	public override void On_TouchStart(Gesture gesture)
	{
		// On the first touch, takes the target from the ExaminationController if none is set,
		// before the base touch start runs.
		if(!targetIn)
		{
			targetIn = ExaminationController.instance.wrenchTarget;
		}
		
		base.On_TouchStart(gesture);
	}

	public override void On_Drag(Gesture gesture)
	{
		// Drags are ignored while the UI's mode selection is open.
		if(ControllerUI.instance != null && ControllerUI.instance.isInModeSelection) return;
	
		// Once in position, an instrument that can't be dragged further loses drag support and
		// ignores the drag.
		if (hasReachedInPosition && !canBeDraggedWhenTargeReached)
		{
			SetDraggingSupportEnabled(false);
			
			return;
		}


		if(targetIn != null)
		{
		    // Within 3.155 units of the target, the wrench is drawn on the patient layer.
		    if(Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(targetIn.position.x, targetIn.position.y)) < 3.155f)
			{
				SwitchToPatientLayer();
			}
		}

		if (gesture != null && gesture.pickedObject != null ) 
		{
            if (gesture.pickedObject.transform.IsChildOf(gameObject.transform) && fingerId == gesture.fingerIndex) 
			{
				draggedInstrumentThisTouch = true;

				if(settingSwitchToPatientLayerOnDragStart)
				{
					SwitchToPatientLayer();
				}

				if(!alreadyStoppedDraggingOnTargetInReached && !hasReachedInPosition)
				{
					// Follows the finger, offset by deltaPosition, only until the wrench reaches
					// position.
					Vector3 newPositionInTouchArea = gesture.GetTouchToWorldPoint(gesture.pickedObject.transform.position);
                	transform.position = newPositionInTouchArea - deltaPosition;
				}
				
				
					ExaminationController.instance.userStartedDraggingInstrumentFromTray = true;
					// Points the patient's eyes at the current instrument with a fixed height and
					// offset, set only when the eye target changes.
					if(ExaminationController.instance.patient.eyesTarget != ExaminationController.instance.currentInstrument.transform)
					{
						ExaminationController.instance.patient.eyesTarget = ExaminationController.instance.currentInstrument.transform;
						ExaminationController.instance.patient.eyeBallHeight = 0.26f;
						ExaminationController.instance.patient.eyesTargetOffset = new Vector3(-.52f,-2.5f,0f);
					}

					if(targetIn)
					{
						if(!alreadyStoppedDraggingOnTargetInReached || canBeDraggedWhenTargeReached)
						{
							if(overrideSortingOrderWhileDraggingToTarget != 0)
							{
								SwitchToPatientLayer(overrideSortingOrderWhileDraggingToTarget);
							}
							if(!alreadyStoppedDraggingOnTargetInReached && !hasReachedInPosition)
							{
							    float distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(targetIn.position.x, targetIn.position.y));

								// Two thresholds: inside distanceToTriggerTargetReached, the reach
								// is tested again against distanceToTriggerReachedInPosition,
								// unless triggerTargetReachedInLargerDistance accepts the outer
								// one.
								if(distance < distanceToTriggerTargetReached)
								{

								    if(Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(targetIn.position.x, targetIn.position.y)) < distanceToTriggerReachedInPosition || triggerTargetReachedInLargerDistance)
									{
									
										if(!canBeDraggedWhenTargeReached)
										{
											SetDraggingSupportEnabled(false);
										}
										
									
										// Clears the current instrument's parent once it is in
										// position.
										ExaminationController.instance.currentInstrument.transform.parent = null;


										// These flags latch the reach, so later drags skip the
										// follow and reach tests.
										alreadyStoppedDraggingOnTargetInReached = true;
										checkAgainOnTouchEnd = false;
										hasReachedInPosition = true;

										if(settingPlayInstrumentInUseSFXWhenReachingInPosition)
										{
											AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse);
										}
										
										
										
								        // Only instruments that lock when they reach the target
								        // resume the ExaminationController's waiting action.
								        if(!canBeDraggedWhenTargeReached)
										{
											ExaminationController.instance.allowContinuingAnimExecution = true;
											ExaminationController.instance.ContinueWaitingAction();
								        }
										
									}
									else
									{
										if(!canBeDraggedWhenTargeReached)
										{
											// A near miss is marked for another check when the
											// touch ends.
											checkAgainOnTouchEnd = true;
								 		}
									}
								}
								else
								{
									if(!canBeDraggedWhenTargeReached)
									{
										checkAgainOnTouchEnd = true;
								 	}
								}
							}
							else
							{
								// After reaching, a wrench that stays draggable gets the crank
								// handling on each later drag.
								if(canBeDraggedWhenTargeReached)
								{
									OnDragAfterReachedTarget(gesture);
								}
							}
						}
					}
				
			}
		}
	}

    
}
