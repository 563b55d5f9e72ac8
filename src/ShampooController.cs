/*
 * Runs the shampoo step as a per-frame state machine. Begin resets the sud count and sets
 * WaitingForInput. Update then moves through BeingDragged and WaitingAfterDrag to Finished as the
 * Dragging component reports the finger down or up. While the bottle is dragged inside the box
 * spanned by minSudTransform and maxSudTransform, the SudController foams; outside the box, it
 * stops. Once the finger stays up for half a second and enough suds exist, the bottle goes to the
 * tray, either directly or by an iTween move, and MoveToTrayFinished advances the examination.
 */
using UnityEngine;

public class ShampooController : InteractableObject
{
	public enum State
	{
		Disabled,
		WaitingForInput,
		BeingDragged,
		WaitingAfterDrag,
		Finished,
		FinishedFromDefaultAction
	}

	/// <summary>
	/// Static, so the count is shared by every instance; Begin resets it to zero.
	/// </summary>
	public static int numberOfSuds;
	public SudController sudController;
	public Dragging dragging;
	public ExaminationController examinationController;
	public TweenSequence tweenSequence;
	public Transform minSudTransform;
	public Transform maxSudTransform;
	public Transform trayTransform;

	public State	state;

	public DoctorInstrument	doctorInstrument;

	public Transform	hoverReference;
	public Transform	trayHoverMin;
	public Transform	trayHoverMax;

	int					currentTouchNumber;
	Vector3				startTouchPosition;
	bool				hasTurnedOnShake = false;
	bool				hasTurnedOffShake = false;
	float				waitAfterDragTimer = 0f;
	bool				hasEmitted;

	/// <summary>
	/// After Begin, dragging is unlocked by Update once the screen has no touches, or once
	/// toyLiftTimer (1.25 s) runs out while touches persist.
	/// </summary>
	bool				toyHasBeenLifted;
	float				toyLiftTimer = 1.25f;
	/// <summary>
	/// Delay in seconds before the automatic ending advances the step; it counts down only in
	/// FinishedFromDefaultAction.
	/// </summary>
	float				finishedFromDefaultActionTimer = 2f;
	/// <summary>
	/// Latches so that the automatic ending calls SetNextExaminationStep only once.
	/// </summary>
	bool				hasSetNextExaminationStep;

	
    public void Begin()
    {
        numberOfSuds = 0;
        
        state = State.WaitingForInput;

        examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.HairBugs, gameObject);

        // The x midpoint of the foaming area; for example, min at x -2 and max at x 4 give 1.
        sudController.middleXPoint = (minSudTransform.position.x + maxSudTransform.position.x) * .5f;
    }
    
	
	void Update ()
	{
		// Each flag fires once: the entice shake starts on the first frame in WaitingForInput and
		// stops on the first later frame in any state past it.
		if(!hasTurnedOnShake)
		{
			if(state == State.WaitingForInput)
			{
				Debug.Log("SHAKE ON");
				
				hasTurnedOnShake = true;
				doctorInstrument.Shake();
			}
		}
		else if(!hasTurnedOffShake)
		{
            if(state != State.Disabled && state != State.WaitingForInput)
			{
				Debug.Log("SHAKE OFF");
				
				hasTurnedOffShake = true;
				doctorInstrument.StopEnticeRotation();
			}
		}




		if(state == State.WaitingForInput)
		{
			if(dragging.fingerIsDown)
				{
					state = State.BeingDragged;
					// Interrupts the running tween sequence as soon as the drag begins.
					tweenSequence.Interrupt();
				}
            else
            {
            	if(!toyHasBeenLifted)
            	{
            		// With no touches, the lift counts as done at once; with touches still held,
            		// dragging is unlocked anyway after 1.25 s.
            		if(Input.touches.Length == 0)
            		{
            			toyHasBeenLifted = true;
						dragging.canDrag = true;
            		}
            		else
            		{
            			toyLiftTimer -= Time.deltaTime;
            			if(toyLiftTimer < 0)
            			{
            				toyHasBeenLifted = true;
							dragging.canDrag = true;
            			}
            		}
            	}
            }
		}
		else if(state == State.BeingDragged)
		{
			if(dragging.fingerIsDown)
			{
				
				// Foam is emitted only while the bottle's position lies strictly inside the
				// min/max box on both x and y; each failed test turns emission off.
				if(transform.position.x > minSudTransform.position.x)
					if(transform.position.x < maxSudTransform.position.x)
						if(transform.position.y > minSudTransform.position.y)
							if(transform.position.y < maxSudTransform.position.y)
							{
								// foam it up!
								sudController.EmitOn();
								hasEmitted = true;
							}
							else
							{
								sudController.EmitOff();
							}
						else
						{
							sudController.EmitOff();
						}
					else
					{
						sudController.EmitOff();
					}
				else
				{
					sudController.EmitOff();
				}
			}
            else
            {
				state = State.WaitingAfterDrag;
				// A half-second grace period: a new touch within it returns to BeingDragged
				// without finishing.
				waitAfterDragTimer = 0.5f;
            }
		}
		else if(state == State.WaitingAfterDrag)
		{
			if(dragging.fingerIsDown)
			{
				state = State.BeingDragged;
			}
			else
			{
				sudController.EmitOff();

				waitAfterDragTimer -= Time.deltaTime;
				// Both the timer and the SudController's minimum must hold; with too few suds, the
				// state stays here and a new drag can keep foaming.
				if(waitAfterDragTimer < 0 && sudController.hasSpawnedMinimumAmountOfSuds)
				{
					// The state changes before any move, so this branch runs only once.
					state = State.Finished;

					//check if hovering over tray, if yeah then directly trigger the finish state
					if(IsHoveringOverTray())
					{
						MoveToTrayFinished();
					}
					else
					{
						// iTween calls MoveToTrayFinished by its name when the move ends, so
						// renaming that method breaks this callback.
						iTween.MoveTo(gameObject, iTween.Hash("position", trayTransform, "OnComplete", "MoveToTrayFinished"));
						iTween.RotateTo(gameObject, iTween.Hash( "rotation", trayTransform));
					}
				}
			}
		}
		else if(state == State.Finished || state == State.FinishedFromDefaultAction)
		{
			// Set on every frame in both end states, which keeps the bottle from being dragged
			// again.
			dragging.canDrag = false;

			// As the shower does, the automatic ending moves the step on once, after its timer.
			if(state == State.FinishedFromDefaultAction)
			{
				finishedFromDefaultActionTimer -= Time.deltaTime;
				if(finishedFromDefaultActionTimer < 0 && !hasSetNextExaminationStep)
				{
					hasSetNextExaminationStep = true;
					examinationController.SetNextExaminationStep();
				}
			}
		}
		
	}
    void MoveToTrayFinished()
    {
		// Ends the eye tracking and advances at once, whether called directly or as the iTween
		// callback.
		examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.HairBugs);
        examinationController.SetNextExaminationStep();
    }

    /// <summary>
    /// The automatic ending: Update moves the step on 2 s later, unlike MoveToTrayFinished, which
    /// does so at once.
    /// </summary>
    void Finish()
    {
		examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.HairBugs);
        state = State.FinishedFromDefaultAction;
		dragging.canDrag = false;
    }
    
    //---------------------------------------------------------
    //	HOVERING
    //---------------------------------------------------------
    bool IsHoveringOverTray()
    {
		// Without both tray bounds, the bottle never counts as over the tray, so Update always
		// tweens it there.
		if(trayHoverMin == null) return false;
		if(trayHoverMax == null ) return false;
		// Falls back to this object's own transform and keeps it for later calls.
		if(hoverReference == null) hoverReference = transform;

		// Strict comparisons: a point exactly on a bound counts as outside.
		if(hoverReference.position.x > trayHoverMin.position.x)
			if(hoverReference.position.x < trayHoverMax.position.x)
				if(hoverReference.position.y > trayHoverMin.position.y)
					if(hoverReference.position.y < trayHoverMax.position.y)
					{
						return true;
					}
					
					
		return false;
    }
    
}
