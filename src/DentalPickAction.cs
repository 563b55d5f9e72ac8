/*
 * Lets the player scrape gunk pieces off with the dental pick, either by dragging it downward
 * through each piece or by letting it run a pick-and-jab loop on its own. InstrumentController
 * switches between these. While the controller is in BeingDragged, Update removes pieces the pick
 * passes. When the controller hands over through BeginFromStart or BeginAfterDrag, PickNextGunk
 * visits the first unpicked piece, jabs it and starts itself again. Both paths share each piece's
 * hasBeenPicked flag, and success is set once every piece is gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DentalPickAction : InstrumentAction
{
    [System.Serializable]
    public class GunkInfo
    {
        public GameObject gunkObject;
        public Transform topTarget;
        public Transform bottomTarget;

        /// <summary>
        /// Not serialized, so every piece starts unpicked.
        /// </summary>
        [System.NonSerialized]
        public bool hasBeenPicked;
    }

    public List<GunkInfo> gunkInfoList;

    private Vector3 lastPosition;
    private bool hasSetEyesOn;

    private void Update()
    {
        // Points the patient's eyes at the pick once, on the first frame the controller is not
        // Disabled.
        if(!hasSetEyesOn && instrumentController.state != InstrumentController.State.Disabled)
        {
            hasSetEyesOn = true;
            instrumentController.examinationController.SetEyeMovementOn(GirlExaminationObjects.FaceType.Donut, gameObject);
        }

        // An empty list counts as all removed, so success is set at once.
        if(AllGunkHasBeenRemoved())
        {
            actionWasSuccessful = true;
        }

		if(instrumentController.state == InstrumentController.State.BeingDragged)
        {
            foreach(GunkInfo theGunkInfo in gunkInfoList)
            {
                if(theGunkInfo.hasBeenPicked)
                {
                    continue;
                }

                // only should remove it if the dental pick is moving downwards and is within a distance from the gunk
                if(transform.position.y < lastPosition.y)
                {
                    Vector3 distanceFromGunk = transform.position - theGunkInfo.gunkObject.transform.position;
                    // Full 3D distance, z included, must be under 0.1 units.
                    if(distanceFromGunk.magnitude < 0.1f)
                    {
                        RemoveGunk(theGunkInfo);
                    }
                }
            }
        }

        lastPosition = transform.position;
    }

    private void RemoveGunk(GunkInfo theGunkInfo)
    {
        theGunkInfo.hasBeenPicked = true;

        // About one pick in five also plays a patient line.
        if (Random.value < 0.2f)
        {
            AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
        }

        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse);

		Vector3 moveBy = theGunkInfo.gunkObject.transform.position;
		// Drops the piece 8 units at speed 4 with linear easing, about 2 seconds.
		moveBy.y -= 8f;
		iTween.MoveTo(theGunkInfo.gunkObject, iTween.Hash("position", moveBy, "speed", 4, "easetype", iTween.EaseType.linear));
    }

    private bool AllGunkHasBeenRemoved()
    {
        foreach (GunkInfo theGunkInfo in gunkInfoList)
        {
            if(!theGunkInfo.hasBeenPicked)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Pieces are visited in list order.
    /// </summary>
    private IEnumerator PickNextGunk()
    {
        GunkInfo nextGunkInfo = null;
        foreach (GunkInfo theGunkInfo in gunkInfoList)
        {
            if (!theGunkInfo.hasBeenPicked)
            {
                nextGunkInfo = theGunkInfo;
                break;
            }
        }

        if(nextGunkInfo == null)
        {
            // With no pieces left, control goes back to the controller's WaitingAfterDrag
            // countdown instead of moving.
            instrumentController.state = InstrumentController.State.WaitingAfterDrag;
        }
        else
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", nextGunkInfo.topTarget, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuad));
            iTween.RotateTo(gameObject, iTween.Hash("rotation", nextGunkInfo.topTarget, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuad));
        }

        yield return new WaitForSeconds(0.5f);

        // A drag interrupts by switching the controller to BeingDragged. Interrupt only stops
        // tweens, so this check is what ends the loop.
        if(instrumentController.state == InstrumentController.State.ControlledByAction)
        {
            RemoveGunk(nextGunkInfo);

            // A quick 0.08 second jab from the top target to the bottom target, with 0.1 seconds
            // allowed before the next piece.
            iTween.MoveTo(gameObject, iTween.Hash("position", nextGunkInfo.bottomTarget, "time", 0.08f, "easetype", iTween.EaseType.easeInOutQuad));
            iTween.RotateTo(gameObject, iTween.Hash("rotation", nextGunkInfo.bottomTarget, "time", 0.08f, "easetype", iTween.EaseType.easeInOutQuad));

            yield return new WaitForSeconds(0.1f);

            if(instrumentController.state == InstrumentController.State.ControlledByAction)
            {
                StartCoroutine(PickNextGunk());
            }
        }
    }

    public override void BeginFromStart()
    {
        StartCoroutine(PickNextGunk());
    }

    public override void BeginAfterDrag()
    {
        StartCoroutine(PickNextGunk());
    }

    public override void Interrupt()
    {
        // Stops tweens on the pick only, and a running PickNextGunk sees the state change at its
        // next check.
        iTween.Stop(gameObject);
    }
}
