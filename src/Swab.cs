/*
 * Tracks cleaning by alpha: each contact of a swab tip with the dirt, reported by
 * SwabTipTriggerHandler, fades the dirt sprite and darkens that tip. Drags play the patient voice
 * once and set the audio volume from drag speed. When the dirt's alpha reaches zero and the finger
 * is up, Update or On_TouchUp disables dragging and advances the examination step.
 */
using UnityEngine;
using System.Linq;

public class Swab : DoctorInstrument
{
    public GameObject dirt;
    public SpriteRenderer dirtRenderer;
    public SpriteRenderer swabTip1Dirt;
    public SpriteRenderer swabTip2Dirt;
    public Transform swabTip;
    
    bool voAlreadyTriggered;
    /// <summary>
    /// Starting at -0.25 lets the first GetATadDirty call pass the 0.25 s throttle at any positive
    /// Time.time.
    /// </summary>
    float lastCleanbitTime = -0.25f;
    
        public void GetDirty()
        {

        dirt.GetOrAddComponent<AlphaTweenable>().TweenAlpha(0,2,0,iTween.EaseType.linear);
        
        swabTip1Dirt.GetOrAddComponent<AlphaTweenable>().TweenAlpha(1,2,0,iTween.EaseType.linear);
    }
    

        /// <summary>
        /// The tip passed in gets the dirt, not the swabTip1Dirt field.
        /// </summary>
        public void GetATadDirty(SpriteRenderer tipDirt)
        {
        // At most one step per 0.25 s, however many trigger callbacks arrive; from alpha 1, ten
        // steps of 0.1 clear the dirt, which takes at least about 2.5 s of contact.
        if(Time.time > lastCleanbitTime + 0.25f)
        {
        lastCleanbitTime = Time.time;
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse);
        // Alpha isn't clamped here; Update and On_TouchUp test for a value at or below zero.
        dirtRenderer.color = new Color(dirtRenderer.color.r,dirtRenderer.color.g,dirtRenderer.color.b,dirtRenderer.color.a-0.1f);
        tipDirt.color = new Color(tipDirt.color.r,tipDirt.color.g,tipDirt.color.b,tipDirt.color.a+0.1f);
        }

    }
    	
	public override void OnDragAfterReachedTarget(Gesture gesture)
	{
					SwitchToPatientLayer();

        
        
                        // Stops any iTween running on the dirt object on each drag.
                        dirt.iTween().Stop();
        
        if(Time.time > lastCleanbitTime + 0.25f)
        {

			float distance = Vector2.Distance(new Vector2(dirt.transform.position.x, dirt.transform.position.y), new Vector2(swabTip.position.x, swabTip.position.y));

            if(dirtRenderer.color.a > 0f)
            {
                // The patient voice plays once per swab, and only while dirt is still visible.
                if(!voAlreadyTriggered)
                {
                	AudioLib.instance.PlayPatientVO(ExaminationController.instance.currentExaminationStep.patientVOListOnInstrumentUse);
                	voAlreadyTriggered = true;
                }
                        
             }   
        }
        
        // Volume follows drag speed: the larger axis of this frame's delta divided by 10, clamped
        // to 0..2, so a delta of (5, -12) gives 1.2.
        AudioManager.instance.source.volume = Mathf.Clamp(Mathf.Max(Mathf.Abs(gesture.deltaPosition.x), Mathf.Abs(gesture.deltaPosition.y)) / 10,0f,2f);

        

	}
    
    
    void Update()
    {
        
        
            Color c = dirtRenderer.color;
            // While the dirt is gone, completion is reported to the ExaminationController from
            // each Update.
            if(c.a <= 0)
            {
                //finished with cleaning!
                ExaminationController.instance.OnInstrumentActionComplete(this.transform.position);
            }
        
        
	                    // The step advances only after the finger and mouse are released;
	                    // draggingSupportEnabled is cleared first, so this branch runs once.
	                    if(dirtRenderer.color.a <= 0 && draggingSupportEnabled && Input.touchCount < 1 && !Input.GetMouseButton(0))
					{
	                    SetDraggingSupportEnabled(false);
                        ExaminationController.instance.SetNextExaminationStep();
							
					}
    }
    
    
    	public override void On_TouchUp(Gesture gesture)
	{
		base.On_TouchUp(gesture);
		
		
		// Reacts when the lifting finger is the one holding the swab, or when no touches remain.
		if(gesture.fingerIndex == fingerId || Input.touchCount < 1)
		{
                            AudioManager.instance.source.Stop();
            if(dirtRenderer.color.a <= 0)
            {
	                    SetDraggingSupportEnabled(false);
                        ExaminationController.instance.SetNextExaminationStep();
            }
		}
			
	}
    
    
    
}
