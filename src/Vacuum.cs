/*
 * Drives the hair-bug vacuum tool through a small state machine that Update polls every frame.
 * OnEnable slides the tool in, and Begin opens it to input. While it waits, a countdown hands
 * control to autoplay: MoveToNextBug flies the vacuum to the first ungrabbed bug and sucks it up,
 * or Finish runs once every bug is grabbed. Dragging, the suck-up coroutines and Finish share
 * dragging.canDrag and bugIsBeingSuckedUp, so a drag cannot end in the middle of a suck. Finish
 * pulls the tool back and asks the examination controller for the next step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Vacuum : MonoBehaviour {
    public ExaminationController examinationController;
    public Dragging dragging;
    public Transform pushedPosition;
    public Transform pulledPosition;
    /// <summary>
    /// The tool finishes only when every entry has hasBeenGrabbed set, and the list order decides
    /// which bug autoplay visits first.
    /// </summary>
    public List<BugInfo> bugs;

    [System.Serializable]
    public class BugInfo {
        public GameObject bugObject;
        /// <summary>
        /// Unity does not serialize this field, so every bug starts ungrabbed whatever the
        /// inspector holds.
        /// </summary>
        [System.NonSerialized]
        public bool hasBeenGrabbed;
    }

    /// <summary>
    /// Stays at Disabled, the first enum value, until Begin runs, so Update ignores input before
    /// then.
    /// </summary>
    public State state;

    public enum State {
        Disabled,
        WaitingForInput,
        BeingDragged,
        MovingToBugAutomatically,
        SuckingUpBugAutomatically,
        Finished,
    }



    /// <summary>
    /// Seconds of idle time in WaitingForInput before autoplay takes over; it is reset to 2 after a
    /// drag, to 1 after an autoplay suck, and to 0.1 once no bugs remain.
    /// </summary>
    float waitingForInputTimer = 2;
    bool bugIsBeingSuckedUp;
    /// <summary>
    /// The tap that picked the tool may still be down, so dragging is enabled only after all
    /// touches end or toyLiftTimer's 1.25 s run out.
    /// </summary>
    bool toyHasBeenLifted;
    float toyLiftTimer = 1.25f;

    /// <summary>
    /// Places the tool at pulledPosition and eases it to pushedPosition over 1 s with an overshoot,
    /// playing sound index 3 once.
    /// </summary>
    void OnEnable () {
        transform.position = pulledPosition.position;
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[3], false);
        iTween.MoveTo(this.gameObject, iTween.Hash("position", pushedPosition.position, "time", 1f, "easetype", iTween.EaseType.easeOutBack));
    }

	/// <summary>
	/// Plays sound index 0 with the flag set to true; Finish later calls StopLoopingSFX.
	/// </summary>
	public void Begin ()
    {
        state = State.WaitingForInput;
        AudioLib.instance.PlaySFX(examinationController.currentExaminationStep.sfxListOnInstrumentUse[0], true);
        examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.HairBugs, gameObject);
    }

    /// <summary>
    /// Lets OnInstrumentActionComplete fire only once, on the first frame every bug is grabbed,
    /// whatever the state is.
    /// </summary>
    bool hasUsedFinishIndicator = false;
	void Update () {
        if (hasUsedFinishIndicator == false && BugsAreAllGrabbed())
        {
            hasUsedFinishIndicator = true;
            ExaminationController.instance.OnInstrumentActionComplete(gameObject.transform.position);
        }

        if (state == State.WaitingForInput) {

            // Start dragging the vacuum
            if (dragging.fingerIsDown) {
                state = State.BeingDragged;

            } else {

                // Once the toy is gone, the player can drag
                if (!toyHasBeenLifted) {
                    // The tap has ended
                    if (Input.touches.Length == 0) {
                        toyHasBeenLifted = true;
                        dragging.canDrag = true;
                    } else {
                        // If the player still has his finger down, start the timer after which we don't need the player to lift his finger up to go to next step
                        toyLiftTimer -= Time.deltaTime;
                        if (toyLiftTimer < 0) {
                            toyHasBeenLifted = true;
                            dragging.canDrag = true;
                        }
                    }
                }

                // We move into a dead end situation. This will autoplay the next step
                waitingForInputTimer -= Time.deltaTime;
                // Only one coroutine starts here, because MoveToNextBug and Finish change the
                // state at once. Example: if the player releases and leaves one bug, 2 s later
                // MoveToNextBug starts.
                if (waitingForInputTimer < 0) {
                    if (BugsAreAllGrabbed()) {
                        StartCoroutine(Finish());
                    } else {
                        StartCoroutine(MoveToNextBug());
                    }
                }
            }

        } else if (state == State.BeingDragged) {

            // Return to waitingForInput
            if (!dragging.fingerIsDown && !bugIsBeingSuckedUp) {
                if (BugsAreAllGrabbed()) {
                    // With nothing left to grab, 0.1 s lets Finish run almost at once.
                    waitingForInputTimer = 0.1f;
                } else {
                    waitingForInputTimer = 2;
                }
                state = State.WaitingForInput;
            } else {
                // Suck up any bug under the vacuum
                CheckForBugsToSuckUp();
            }

        } else if (state == State.MovingToBugAutomatically) {

            // Cancel autoplay
            if (dragging.fingerIsDown) {
                // Stopping the tween hands the tool to the finger, and MoveToNextBug then sees the
                // changed state and skips its suck.
                state = State.BeingDragged;
                iTween.Stop(gameObject);
            }
        } else if (state == State.Finished) {
            // Keeps dragging off every frame after Finish, even if a SuckUpBug still running
            // switches it back on.
            dragging.canDrag = false;
        }
    }

    /// <summary>
    /// Falls back to bugs[0] only if every bug is grabbed, but Update calls this only while one is
    /// not. The tool hovers 1 unit above the bug at its own z, and the 0.8 s wait outlasts the 0.75
    /// s tween.
    /// </summary>
    IEnumerator MoveToNextBug () {
        state = State.MovingToBugAutomatically;
        // Find the next bug
        BugInfo nextBug = bugs [0];
        foreach (BugInfo bug in bugs) {
            if (!bug.hasBeenGrabbed) {
                nextBug = bug;
                break;
            }
        }
        Vector3 newPosition = nextBug.bugObject.transform.position;
        newPosition.y += 1;
        newPosition.z = transform.position.z;
        iTween.MoveTo(this.gameObject, iTween.Hash("position", newPosition, "time", 0.75f, "easetype", iTween.EaseType.easeInOutQuad));
        yield return new WaitForSeconds(0.8f);
        // If a drag began during the wait, the state has changed and the bug is left for the
        // player.
        if (state == State.MovingToBugAutomatically) {
            StartCoroutine(SuckUpBug(nextBug));
            state = State.WaitingForInput;
            waitingForInputTimer = 1;
        }
    }

    /// <summary>
    /// Compares positions in the x/y plane only, against a point 0.5 above the bug. Example: a bug
    /// at (2,1) gives a target of (2,1.5); a vacuum at (2,1.8) is 0.3 away, under 0.5, so that bug
    /// is sucked up.
    /// </summary>
    void CheckForBugsToSuckUp () {
        foreach (BugInfo bug in bugs) {
            if (!bug.hasBeenGrabbed) {
                Vector3 bugPosition = bug.bugObject.transform.position;
                bugPosition.y += 0.5f;
                bugPosition.z = 0;

                Vector3 vacuumPosition = transform.position;
                vacuumPosition.z = 0;

                if ((vacuumPosition - bugPosition).magnitude < 0.5f) {
                    StartCoroutine(SuckUpBug(bug));
                }
            }
        }
    }

    /// <summary>
    /// Marks the bug grabbed first, so later checks skip it at once. The bug moves in 0.1 s to 0.2
    /// below the tool while shrinking to 75%, then in 0.3 s to pulledPosition, keeping its own z
    /// throughout.
    /// </summary>
    IEnumerator SuckUpBug (BugInfo theBug) {
        theBug.hasBeenGrabbed = true;
        dragging.canDrag = false;
        bugIsBeingSuckedUp = true;

        // Animate the bug to the front of the shaft
        Vector3 entrancePosition = transform.position;
        entrancePosition.y -= 0.2f;
        entrancePosition.z = theBug.bugObject.transform.position.z;
        iTween.MoveTo(theBug.bugObject, iTween.Hash("position", entrancePosition, "time", 0.1f, "easetype", iTween.EaseType.easeOutQuad));
        // Shrink
        Vector3 newScale = theBug.bugObject.transform.localScale * 0.75f;
        iTween.ScaleTo(theBug.bugObject, iTween.Hash("scale", newScale, "time", 0.1f, "easetype", iTween.EaseType.easeOutQuad));

        yield return new WaitForSeconds(0.11f);

        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
        AudioLib.instance.PlaySFX(examinationController.currentExaminationStep.sfxListOnInstrumentUse[1], false);
        // Picks one of sound indices 5, 6 and 7, each with about a one-in-three chance.
        float randomValue = Random.value;
        if (randomValue < 0.33f) {
            AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[5], false);
        } else if (randomValue < 0.66f) {
            AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[6], false);
        } else {
            AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[7], false);
        }

        // Move the bug to the other side of the shaft
        Vector3 exitPosition = pulledPosition.position;
        exitPosition.z = theBug.bugObject.transform.position.z;
        iTween.MoveTo(theBug.bugObject, iTween.Hash("position", exitPosition, "time", 0.3f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(0.3f);

        // Calls BreakCurrentTouch before turning dragging back on and clearing the flag that
        // blocks leaving BeingDragged.
        dragging.BreakCurrentTouch();
        dragging.canDrag = true;
        bugIsBeingSuckedUp = false;
    }

    /// <summary>
    /// Returns true for an empty list, so a vacuum with no bugs finishes at the first timeout.
    /// </summary>
    bool BugsAreAllGrabbed () {
        foreach (BugInfo bug in bugs) {
            if (!bug.hasBeenGrabbed) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Sets the state and turns off dragging first so Update stops taking input, then stops the
    /// looping sound and plays indices 2 and 4. The 1.1 s wait lets the 1 s retreat finish before
    /// the eyes reset and the step advances.
    /// </summary>
    IEnumerator Finish () {
        state = State.Finished;
        dragging.canDrag = false;
        AudioLib.instance.StopLoopingSFX();
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[2], false);
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[4], false);
        iTween.MoveTo(gameObject, iTween.Hash("position", pulledPosition.position, "time", 1, "easetype", iTween.EaseType.easeInOutQuad));
        yield return new WaitForSeconds(1.1f);

        // Show eyes as neutral
        examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.HairBugs);

        examinationController.SetNextExaminationStep();
    }
}
