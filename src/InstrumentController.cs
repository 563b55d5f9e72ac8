/*
 * Moves an instrument through its examination step as a state machine polled in Update. It waits
 * for the player to pick the instrument up, tracks the drag, and on release either finishes the
 * step or hands control to its InstrumentAction after a short wait. While the action runs, a drag
 * can take the instrument back if the action allows interruption. The finishing routes set
 * Finished, which keeps dragging off, disable the touch scaler and call SetNextExaminationStep.
 * They do this either at once (Finish, RemoveTrayImmediately) or after MoveToTrayAndFinish has
 * moved the instrument onto the tray.
 */
using UnityEngine;
using System.Collections;

public class InstrumentController : MonoBehaviour 
{
    public enum State
    {
        Disabled,
        /// <summary>
        /// Idle is an alias for Disabled, both the first value, so state checks cannot tell them
        /// apart.
        /// </summary>
        Idle = Disabled,
        WaitingForInput,
        BeingDragged,
        WaitingAfterDrag,
        ControlledByAction,
        DraggableAfterAction,
        Finished
    }

    public ExaminationController examinationController;
    public Dragging dragging;
    public InstrumentAction instrumentAction;
    public TouchScaler touchScaler;
    public Transform trayTarget;
    public State state;
    public bool useWobble;
    public DoctorInstrument doctorInstrument;
    public bool removeImmediatelyIfPlacedOnTray;
    public Transform hoverReference;
    public Transform trayHoverMin;
    public Transform trayHoverMax;
    public bool useFinishIndicator;
    public Transform finishIndicatorTarget;

    private bool wobbleHasStarted;
    private bool wobbleHasEnded;
    private float waitingAtStartTimer;
    private float waitingAfterDragTimer;
    /// <summary>
    /// Reset to 1 whenever the finger is down in DraggableAfterAction, so it measures time since
    /// release.
    /// </summary>
    private float draggableAfterActionTimer = 1f;
    private bool toyHasBeenLifted;
    /// <summary>
    /// Upper bound on how long the pickup gate stays shut while touches remain on screen.
    /// </summary>
    private float toyLiftTimer = 1.25f;
    private bool hasPlayedFinishIndicator;

    /// <summary>
    /// Re-arms only the pickup gate; the other timers and the wobble and finish-indicator flags
    /// keep their values.
    /// </summary>
    public void Reset()
    {
        toyHasBeenLifted = false;
        toyLiftTimer = 1.25f;
    }

    public void Begin()
    {
        state = State.WaitingForInput;
        // The action decides how long the player has before it starts on its own, 2 seconds by
        // default.
        waitingAtStartTimer = instrumentAction.timeToWaitForActionAtStart;

        if (touchScaler != null)
        {
            touchScaler.state = TouchScaler.State.Untouched;
        }
    }

	// Update is called once per frame
	void Update () 
    {
        // Shows the completion indicator once when the action succeeds, at finishIndicatorTarget
        // or, if that is unset, at the instrument.
        if(useFinishIndicator && !hasPlayedFinishIndicator && instrumentAction.actionWasSuccessful)
        {
            hasPlayedFinishIndicator = true;

            if(finishIndicatorTarget == null)
            {
                finishIndicatorTarget = transform;
            }

            ExaminationController.instance.OnInstrumentActionComplete(finishIndicatorTarget.position);
        }

        if (state == State.WaitingForInput)
        {
            if (dragging.fingerIsDown)
            {
                state = State.BeingDragged;

                // Picking the instrument up stops the enticing wobble if it had started.
                if (useWobble && wobbleHasStarted && !wobbleHasEnded)
                {
                    wobbleHasEnded = true;
                    doctorInstrument.StopEnticeRotation();
                }
            }
            else
            {
                // This branch enables dragging once no touches are on screen, or after 1.25
                // seconds if a touch persists.
                if(!toyHasBeenLifted)
                {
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
                else if(useWobble && !wobbleHasStarted)
                {
                    wobbleHasStarted = true;
                    doctorInstrument.Shake();
                }

                // The start countdown runs whether or not the gate has opened.
                waitingAtStartTimer -= Time.deltaTime;
                if (waitingAtStartTimer < 0)
                {
                    state = State.ControlledByAction;
                    instrumentAction.BeginFromStart();

                    // Cleared after BeginFromStart; in ControlledByAction an interruptible action
                    // turns it back on the next frame.
                    dragging.canDrag = false;

                    if(useWobble && wobbleHasStarted && !wobbleHasEnded)
                    {
                        wobbleHasEnded = true;
                        doctorInstrument.StopEnticeRotation();
                    }
                }
            }
        }
        else if (state == State.BeingDragged)
        {
            if (!dragging.fingerIsDown)
            {
                // If skipping is allowed and the action already succeeded, releasing finishes the
                // step with no hand-over. Both finishing calls set Finished before returning, so
                // this branch is not entered again.
                if (instrumentAction.canSkipActionWithSuccess && instrumentAction.actionWasSuccessful)
                {
                    dragging.canDrag = false;

                    if(removeImmediatelyIfPlacedOnTray && IsHoveringOverTray())
                    {
                        RemoveTrayImmediately();
                    }
                    else
                    {
                        StartCoroutine(MoveToTrayAndFinish());
                    }
                }
                else
                {
                    // Otherwise the action gets control after
                    // timeToWaitForActionStartAfterTouchUp, 1 second by default, unless the player
                    // grabs the instrument again.
                    state = State.WaitingAfterDrag;
                    waitingAfterDragTimer = instrumentAction.timeToWaitForActionStartAfterTouchUp;
                }
            }
        }
        else if (state == State.WaitingAfterDrag)
        {
            if(dragging.fingerIsDown)
            {
                // Grabbing again keeps the remaining countdown, which is set afresh on the next
                // release.
                state = State.BeingDragged;
            }
            else
            {
                waitingAfterDragTimer -= Time.deltaTime;
                if (waitingAfterDragTimer < 0)
                {
                    // Success is checked again when the countdown ends, so success gained after
                    // release still skips the hand-over.
                    if (instrumentAction.canSkipActionWithSuccess && instrumentAction.actionWasSuccessful)
                    {
                        dragging.canDrag = false;

                        if(removeImmediatelyIfPlacedOnTray && IsHoveringOverTray())
                        {
                            RemoveTrayImmediately();
                        }
                        else
                        {
                            StartCoroutine(MoveToTrayAndFinish());
                        }
                    }
                    else
                    {
                        state = State.ControlledByAction;
                        instrumentAction.BeginAfterDrag();

                        dragging.canDrag = false;
                    }
                }
            }
        }
        else if (state == State.ControlledByAction)
        {
            // Re-evaluated every frame, so dragging stays enabled through the whole hand-over when
            // the action can be interrupted.
            if (instrumentAction.canBeInterrupted)
            {
                dragging.canDrag = true;
                if (dragging.fingerIsDown)
                {
                    // The action stops its own motion before the drag takes over, and BeingDragged
                    // then follows the normal release rules.
                    instrumentAction.Interrupt();
                    state = State.BeingDragged;
                }
            }
            else
            {
                dragging.canDrag = false;
            }
        }
        else if(state == State.DraggableAfterAction)
        {
            if(dragging.fingerIsDown)
            {
                draggableAfterActionTimer = 1f;
            }
            else
            {
                draggableAfterActionTimer -= Time.deltaTime;

                // Example: releasing and not touching for one second ends the step, while touching
                // again at 0.6 seconds restarts the full second.
                if(draggableAfterActionTimer < 0)
                {
                    dragging.canDrag = false;
                    state = State.Finished;

                    if(removeImmediatelyIfPlacedOnTray && IsHoveringOverTray())
                    {
                        RemoveTrayImmediately();
                    }
                    else
                    {
                        StartCoroutine(MoveToTrayAndFinish());
                    }
                }
            }
        }
        else if (state == State.Finished)
        {
            // Held off every frame, so nothing can re-enable dragging once finished.
            dragging.canDrag = false;
        }
	}

    public void Finish()
    {
        state = State.Finished;
        examinationController.SetNextExaminationStep();

        if (touchScaler != null)
        {
            touchScaler.state = TouchScaler.State.Disabled;
        }
    }

    private void RemoveTrayImmediately()
    {
        state = State.Finished;
        if (touchScaler != null)
        {
            touchScaler.state = TouchScaler.State.Disabled;
        }
        examinationController.SetNextExaminationStep();
    }

    /// <summary>
    /// Returns false if either tray bound is missing, so removeImmediatelyIfPlacedOnTray then falls
    /// back to the tray move.
    /// </summary>
    private bool IsHoveringOverTray()
    {
        if(trayHoverMin == null)
        {
            return false;
        }

        if (trayHoverMax == null)
        {
            return false;
        }

        if(hoverReference == null)
        {
            // Defaults to the instrument's own transform and keeps that assignment.
            hoverReference = transform;
        }

        // Strict x and y box, so trayHoverMin must be the lower-left corner and trayHoverMax the
        // upper-right.
        if (hoverReference.position.x > trayHoverMin.position.x && hoverReference.position.x < trayHoverMax.position.x && hoverReference.position.y > trayHoverMin.position.y && hoverReference.position.y < trayHoverMax.position.y)
        {
            return true;
        }
        return false;
    }

    public IEnumerator MoveToTrayAndFinish()
    {
        // Set before the first yield so Update's branches stop acting on this instrument at once.
        state = State.Finished;
        yield return new WaitForSeconds(0.75f);

        if (touchScaler != null)
        {
            touchScaler.state = TouchScaler.State.Disabled;
        }

        // Position, rotation and scale all go to trayTarget over one second, and the 1.1 second
        // wait lets them finish, about 1.85 seconds after the call in all.
        iTween.MoveTo(gameObject, iTween.Hash("position", trayTarget.position, "time", 1.0f));
        iTween.RotateTo(gameObject, iTween.Hash("rotation", trayTarget, "time", 1.0f));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", trayTarget, "time", 1.0f));
        yield return new WaitForSeconds(1.1f);

        examinationController.SetNextExaminationStep();
        
    }

    /// <summary>
    /// Overrides the current WaitingAfterDrag countdown; the next release still resets it from the
    /// action's setting.
    /// </summary>
    public void SetWaitingAfterDragTimer(float theTime)
    {
        waitingAfterDragTimer = theTime;
    }
}
