/*
 * Drives a shower instrument in an examination step: it slides in, sprays falling drops while on,
 * and lets the player drag it over the hair until the shared sud count in ShampooController
 * reaches zero. The static isTurnedOn, destroyAllSuds and currentPosition are read every frame by
 * the suds, which fade when under the shower or told to clear. Begin arms the state machine run in
 * Update. Finishing by dragging ends in a slide-out whose oncomplete advances the step, while
 * ShowerOff takes a timed path to the same advance.
 */
using System;
using UnityEngine;

public class Shower : MonoBehaviour
{
    public enum State
    {
        Disabled,
        WaitingForInput,
        BeingDragged,
        WaitingForDrag,
        Finished,
        FinishedFromDefaultAction
    }

    public ExaminationController examinationController;
    public Dragging dragging;
    public TweenSequence tweenSequence;
    public static bool isTurnedOn;
    public static bool destroyAllSuds;
    public static Vector3 currentPosition;
    public Transform pulledPosition;
    public Transform pushedPosition;
    public GameObject dropPrefab;
    public Animation[] hairStrandAnimations;
    public Shower.State state;
    private float timer;
    private float emissionRate = 0.085f;
    private float waitingAfterDragTimer = 2f;
    private float finishedFromDefaultActionTimer = 2f;
    private bool hasSetNextExaminationStep;
    private bool toyHasBeenLifted;
    private float toyLiftTimer = 1.25f;
    private bool hasUsedFinishIndicator;

    /// <summary>
    /// Resets the shared flags left by any earlier use, then slides from pulledPosition to
    /// pushedPosition over one second while the step's sound 1 plays.
    /// </summary>
    void OnEnable()
    {
        Shower.isTurnedOn = false;
        Shower.destroyAllSuds = false;
        base.transform.position = this.pulledPosition.position;

        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[1], false);

        iTween.MoveTo(base.gameObject, iTween.Hash(new object[]
        {
            "position",
            this.pushedPosition.position,
            "time",
            1f,
            "easetype",
            iTween.EaseType.easeOutQuad
        }));
    }

    void OnDisable()
    {
        Shower.isTurnedOn = false;
        Shower.destroyAllSuds = false;
    }

    public void Begin()
    {
        this.state = Shower.State.WaitingForInput;
        Shower.isTurnedOn = true;
        // Strands play their down clip while the water runs, and every finish path crossfades them
        // back up.
        Animation[] strandAnimations = this.hairStrandAnimations;
        for (int i = 0; i < strandAnimations.Length; i++)
        {
            Animation animation = strandAnimations[i];
            animation.CrossFade("down");
        }
   
        examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.HairBugs, this.gameObject);

        // Sound 0 starts with its flag set to true, and the finish paths end it with
        // StopLoopingSFX.
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[0], true);
    }

    private void Update()
    {
        // Reports completion once, on the first frame the shared sud count is zero or below,
        // whatever the state.
        if (!hasUsedFinishIndicator && ShampooController.numberOfSuds <= 0)
        {
            hasUsedFinishIndicator = true;
            
            ExaminationController.instance.OnInstrumentActionComplete(this.transform.position);
        }

        // Published every frame so suds can test whether they lie under the shower.
        Shower.currentPosition = base.transform.position;
        this.timer -= Time.deltaTime;
        // The timer restarts every 0.085 seconds whether or not the water is on; it starts at
        // zero, so the first frame with the water on already spawns a drop, and TurnOn sets that
        // drop falling.
        if (this.timer < 0f)
        {
            this.timer = this.emissionRate;
            if (Shower.isTurnedOn)
            {
                GameObject drop = UnityEngine.Object.Instantiate<GameObject>(this.dropPrefab);
                drop.transform.position = base.transform.position;
                drop.SendMessage("TurnOn");
            }
        }
        // Disabled, the enum's default value, and Finished have no branch, so the machine idles in
        // them.
        if (this.state == Shower.State.WaitingForInput)
        {
            if (this.dragging.fingerIsDown)
            {
                // Stopping the tween sequence and any iTween move keeps them from fighting the
                // finger's drag.
                this.state = Shower.State.BeingDragged;
                this.tweenSequence.Interrupt();
                iTween.Stop(base.gameObject);
            }
            else if (!this.toyHasBeenLifted)
            {
                // Dragging unlocks once no touches remain, or after 1.25 seconds while touches are
                // still held.
                if (Input.touches.Length == 0)
                {
                    this.toyHasBeenLifted = true;
                    this.dragging.canDrag = true;
                }
                else
                {
                    this.toyLiftTimer -= Time.deltaTime;
                    if (this.toyLiftTimer < 0f)
                    {
                        this.toyHasBeenLifted = true;
                        this.dragging.canDrag = true;
                    }
                }
            }
        }
        else if (this.state == Shower.State.BeingDragged)
        {
            // Releasing starts a grace period: 0.1 seconds when no suds remain, otherwise 2
            // seconds in which the player may grab the shower again.
            if (!this.dragging.fingerIsDown)
            {
                this.state = Shower.State.WaitingForDrag;
                if (ShampooController.numberOfSuds <= 0)
                {
                    this.waitingAfterDragTimer = 0.1f;
                }
                else
                {
                    this.waitingAfterDragTimer = 2f;
                }
            }
        }
        else if (this.state == Shower.State.WaitingForDrag)
        {
            if (this.dragging.fingerIsDown)
            {
                this.state = Shower.State.BeingDragged;
            }
            else
            {
                this.waitingAfterDragTimer -= Time.deltaTime;
                if (this.waitingAfterDragTimer < 0f)
                {
                    // With suds cleared, the water stops, remaining suds are told to clear, and
                    // the shower rises to pulledPosition's height keeping its x, with
                    // MoveOutFinished advancing the step on arrival. Otherwise the idle sequence
                    // replays and the shower waits for another drag.
                    if (ShampooController.numberOfSuds <= 0)
                    {
                        this.state = Shower.State.Finished;
                        Shower.isTurnedOn = false;
                        Shower.destroyAllSuds = true;
                        Animation[] strandAnimations = this.hairStrandAnimations;
                        for (int i = 0; i < strandAnimations.Length; i++)
                        {
                            Animation animation = strandAnimations[i];
                            animation.CrossFade("up");
                        }
                        Vector3 endPosition = base.transform.position;
                        endPosition.y = this.pulledPosition.position.y;
                        AudioLib.instance.StopLoopingSFX();
                        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[2], false);
                        iTween.MoveTo(base.gameObject, iTween.Hash(new object[]
                        {
                            "position",
                            endPosition,
                            "time",
                            1f,
                            "easetype",
                            iTween.EaseType.easeInQuad,
                            "oncomplete",
                            "MoveOutFinished"
                        }));
                    }
                    else
                    {
                        this.tweenSequence.Play();
                        this.dragging.canDrag = true;
                        this.state = Shower.State.WaitingForInput;
                    }
                }
            }
        }
        else if (this.state == Shower.State.FinishedFromDefaultAction)
        {
            // Reached only through ShowerOff; after 2 seconds the step advances once, and
            // hasSetNextExaminationStep guards that because this branch keeps running every frame.
            this.finishedFromDefaultActionTimer -= Time.deltaTime;
            if (this.finishedFromDefaultActionTimer < 0f)
            {
                if (!this.hasSetNextExaminationStep)
                {
                    this.hasSetNextExaminationStep = true;
                    examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.HairBugs);
                    this.examinationController.SetNextExaminationStep();
                }
            }
        }
    }

    private void MoveOutFinished()
    {
        examinationController.SetEyeMovementOff(GirlExaminationObjects.FaceType.HairBugs);
        this.examinationController.SetNextExaminationStep();
    }

    /// <summary>
    /// Turns the water on and plays the patient's voice lines for this step.
    /// </summary>
    public void ShowerOn()
    {
        Shower.isTurnedOn = true;
        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);

    }

    /// <summary>
    /// Bypasses the drag flow: it stops water and the looping sound, clears all suds and enters the
    /// timed FinishedFromDefaultAction branch of Update.
    /// </summary>
    public void ShowerOff()
    {
        Shower.isTurnedOn = false;
        Shower.destroyAllSuds = true;
        AudioLib.instance.StopLoopingSFX();
        this.state = Shower.State.FinishedFromDefaultAction;
        Animation[] strandAnimations = this.hairStrandAnimations;
        for (int i = 0; i < strandAnimations.Length; i++)
        {
            Animation animation = strandAnimations[i];
            animation.CrossFade("up");
        }
    }
}
