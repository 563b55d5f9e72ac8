/*
 * Base for components that run Action when an AfterEffectAnimation enters a listed frame: Awake
 * finds the animation, calls Init, then subscribes to enter_frame.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AEAnimActionOnFrame : MonoBehaviour {

	public List<int> frames;
	
	public AfterEffectAnimation anim;
	
	
	void Awake(){
		
		if(anim == null){
			anim = GetComponent<AfterEffectAnimation>();
		}
		
		if(anim == null){
			Debug.LogWarning("No AfterEffectAnimation");
			return;
		}
		
		Init();
		
		anim.addEventListener("enter_frame", OnEnterFrame);
		
	}
	
	void OnEnterFrame(UnionAssets.FLE.CEvent e){
		// The event data is unboxed as the frame number, and a null frame list never fires.
		if(frames != null && frames.Contains((int)e.data )){
			Action();
		}
	}
	
	protected abstract void Action();
	
	protected virtual void Init(){
	}
}
