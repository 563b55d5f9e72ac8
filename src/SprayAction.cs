/*
 * Runs the throat spray. Once the instrument is not Idle, the eyes follow it. Every frame it
 * checks whether the tip lies strictly inside the rectangle set by minSprayTarget and
 * maxSprayTarget. Entering the rectangle turns on the particles, the pressed bottle sprite and the
 * looping use sound; leaving turns them off. Three seconds in total inside marks success, after
 * which the mouth switches to its all-better look and sparkles start, once. The Begin methods run
 * an automatic routine that moves to sprayTarget, holds, returns to the tray and finishes;
 * Interrupt stops it. The rectangle check runs in every state.
 */
using UnityEngine;
using System.Collections;

public class SprayAction : InstrumentAction {

    public Vector3 trayPosition;
    public Transform sprayTarget;
    public ParticleSystem sprayParticles;
    public GameObject sprayBottleNotPressed;
    public GameObject sprayBottlePressed;
    public GameObject mouthOpen;
    public GameObject mouthOpenAllBetter;
    public GameObject mouthHappy;
    public Transform tip;
    public Transform minSprayTarget;
    public Transform maxSprayTarget;
    public ObjectFrameAnimator sparkleAnimator;
    public SprayTouchPad touchPad;

    private bool canSprayFromTouch = false;

    private bool hasCompletedSpraying = false;

    private bool isSpraying = false;
    private bool wasSprayingLastFrame = false;

    private bool hasAddedSparkle = false;

    private bool hasSetEyesOn = false;

    private float sprayTimer = 1.0f;
    private float waitingAfterSprayTimer = 2.0f;
    /// <summary>
    /// Adds up over frames and is never reset.
    /// </summary>
    private float completeTimer = 3.0f;

    public void SetTrayPosition() {
        trayPosition = transform.position;
    }

    private void Update() {

        if (hasSetEyesOn == false && instrumentController.state != InstrumentController.State.Idle) {

            hasSetEyesOn = true;

            instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.SoreThroat, gameObject);
        }

        // Success is set further down in Update, so this swap happens one frame later.
        if (hasAddedSparkle == false && actionWasSuccessful == true) {
            hasAddedSparkle = true;

            mouthOpen.SetActive(false);
            mouthOpenAllBetter.SetActive(true);
            sparkleAnimator.TurnOn();
        }

        // The previous state is saved before recomputing, so spray changes only on transitions.
        wasSprayingLastFrame = isSpraying;

        Vector3 tipPosition = tip.position;

        if (tipPosition.x > minSprayTarget.position.x && tipPosition.x < maxSprayTarget.position.x) {
            if (tipPosition.y > minSprayTarget.position.y && tipPosition.y < maxSprayTarget.position.y) {

                isSpraying = true;

                completeTimer -= Time.deltaTime;
                if (completeTimer < 0) {
                    actionWasSuccessful = true;
                }
            } else {
                isSpraying = false;
            }
        } else {
            isSpraying = false;
        }

        if (isSpraying != wasSprayingLastFrame) {
            if (isSpraying) {
                TurnSprayOn();
            } else {
                TurnSprayOff();
            }
        }
    }

    private void TurnSprayOn() {
        sprayParticles.Play();
        sprayBottlePressed.SetActive(true);
        sprayBottleNotPressed.SetActive(false);
        sprayParticles.enableEmission = true;

        // Uses the first entry of the use-sound list, so the list needs at least one entry.
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[0],true);
    }

    private void TurnSprayOff() {
        sprayBottlePressed.SetActive(false);
        sprayBottleNotPressed.SetActive(true);
        sprayParticles.enableEmission = false;
        AudioLib.instance.StopLoopingSFX();
    }

    IEnumerator AutomaticAction() {

        // The move takes 1 s and the wait is 4 s, so the bottle holds at sprayTarget for about 3
        // s, which is enough for the 3 s success timer if the tip is inside the rectangle.
        iTween.MoveTo(gameObject, iTween.Hash("position", sprayTarget, "time", 1, "easetype", iTween.EaseType.easeInOutQuad));

        yield return new WaitForSeconds(4.0f);

        // The return also takes 1 s, matching the wait below before Finish.
        iTween.MoveTo(gameObject, iTween.Hash("position", instrumentController.trayTarget, "time", 1, "easetype", iTween.EaseType.easeInOutQuad));

        yield return new WaitForSeconds(1.0f);

        instrumentController.Finish();
    }

    public override void BeginFromStart() {
        StartCoroutine(AutomaticAction());
    }

    public override void BeginAfterDrag() {
        StartCoroutine(AutomaticAction());
    }

    public override void Interrupt() {
        // StopAllCoroutines stops AutomaticAction between steps, and iTween.Stop halts any move
        // already running.
        StopAllCoroutines();
        iTween.Stop(this.gameObject);
    }
}
