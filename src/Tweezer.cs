/*
 * Pulls the worm out with the tweezers. Dragging them within 1.9 units of targetWormHeadphone
 * attaches the worm, and later drags stretch it from its start position toward the tip. Once its x
 * scale reaches 2.25, the worm pops: the looping sound stops, completion is reported, dragging is
 * disabled, the worm is tweened out, and OnWormMovedOut advances the step a second later.
 * alreadyAttachedWorm and alreadyPoppedWorm make each stage run once.
 */
using UnityEngine;
using System.Linq;

public class Tweezer : DoctorInstrument
{
	public Transform	targetWormHeadphone;

	public Transform tip;

	public GameObject worm;
	public GameObject wormBottom;

	[HideInInspector] public bool	alreadyAttachedWorm;
    bool alreadyPoppedWorm;
	
	Vector3 wormInitialPosition;


	


    /// <summary>
    /// Remembers where the worm starts; Stretch measures its length from here.
    /// </summary>
    void Start()
    {
		if(worm)
		{
			wormInitialPosition = worm.transform.position;
		}
    }

	/// <summary>
	/// Plays the voice and starts the first use sound with its flag set to true, which later
	/// StopLoopingSFX calls end. It then stops the worm's wobble and any tween on it.
	/// </summary>
	public void AttachWorm()
	{
        AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[0],true);

        alreadyAttachedWorm = true;
        worm.GetComponent<Wobbly>().Wobble(false,true,true);
        worm.GetComponent<Wobbly>().enabled = false;
        worm.iTween().Stop();
	}

	


    public override void OnDragAfterReachedTarget(Gesture gesture)
    {
            Debug.Log("Tweezer.OnDragAfterReachedTarget(),userHasStartedInteractionThisStep:" + ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep);
			SwitchToPatientLayer();

			// Measured from the tweezers' own position, not the tip; the same value drives both
			// attaching and aiming.
			float distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(targetWormHeadphone.position.x, targetWormHeadphone.position.y));
			if(!alreadyAttachedWorm)
			{
				if(distance < 1.9f)
				{
					
                    AttachWorm();
				}
			}
			else
			{
                worm.iTween().Stop();
                if(!alreadyPoppedWorm)
                {
				// Stretch blends toward its target rather than jumping, so the scale builds over
				// several drags.
				Stretch(worm, wormInitialPosition, tip.transform.position, true);

				
				// Stretch aims the x scale at half the start-to-tip distance, so popping needs the
				// tip about 4.5 units from the worm's start once the blend catches up.
				if(worm.transform.localScale.x >= 2.25f)
				{
                    alreadyPoppedWorm = true;
					//drop down worm as child of _0002__worm

                    AudioLib.instance.StopLoopingSFX();
                    ExaminationController.instance.OnInstrumentActionComplete(transform.position);


						
		            SetDraggingSupportEnabled(false);
					
					// Reparents wormBottom so that it moves with the worm during the tween out.
					wormBottom.transform.parent = worm.transform;
                    // Moves the worm in local space by -15 along its right axis over 2 s with an
                    // elastic ease.
                    worm.iTween().MoveTo(iTween.Hash("position", worm.transform.right  * -15f, "oncompletetarget", gameObject, "islocal", true, "time", 2f,"easetype",iTween.EaseType.easeOutElastic));
                    
                    AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[1],false);

                    // Invoked by name one second later, before the 2 s tween ends.
                    Invoke("OnWormMovedOut",1f);

				}
				else
				{
                            // Loop volume follows drag speed: the larger axis of the delta divided
                            // by 10, clamped to 0..2.
                            float volume = Mathf.Clamp(Mathf.Max(Mathf.Abs(gesture.deltaPosition.x), Mathf.Abs(gesture.deltaPosition.y)) / 10,0f,2f);
                
                             DoctorAudioManager.instance.sourceSFXLooped.volume = volume;
					
				}
                }
			}
		
		// Beyond 1.4 units, the tweezers keep turning along the line from the worm target to the
		// tip; closer in, their rotation is left alone.
		if(distance > 1.4f)
		{
				Vector3 vectorToTarget = tip.position - targetWormHeadphone.position;
                float angleInDegrees = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
                Quaternion targetRotation = Quaternion.AngleAxis(angleInDegrees, Vector3.forward);
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.time * 0.01f);
		}



    }
    
    public void OnWormMovedOut()
    {
        AudioLib.instance.StopLoopingSFX();
        Debug.Log("OnWormMovedOut()");
		ExaminationController.instance.SetNextExaminationStep();
    }


	/// <summary>
	/// Turns the sprite along the line from finalPosition to the sprite and aims its x scale at
	/// half the distance from initialPosition to finalPosition; for example, 6 units gives 3, with
	/// y and z aimed at 1. Both blends use Time.time * 0.04 as the factor, which Lerp clamps at 1.
	/// </summary>
	public void Stretch(GameObject sprite, Vector3 initialPosition, Vector3 finalPosition, bool mirrorZ){
		
		Vector3 difference = sprite.transform.position - finalPosition;
		float angle = Mathf.Atan2(difference.y, difference.x);
		sprite.transform.rotation = Quaternion.Lerp(sprite.transform.rotation, Quaternion.AngleAxis(angle * Mathf.Rad2Deg, Vector3.forward), Time.time * 0.04f);
		
		Vector3 targetScale = new Vector3(1.0f, 1.0f, 1.0f);
		targetScale.x = Vector3.Distance(initialPosition, finalPosition) * 0.5f;
			sprite.transform.localScale = Vector3.Lerp (sprite.transform.localScale, targetScale, Time.time * 0.04f);
		
	}
    
}
