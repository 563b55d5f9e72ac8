/*
 * Plays audio clips on chosen animation frames: each SoundFrame pairs frame numbers with clips,
 * and on every enter_frame event from the watched AfterEffectAnimation, each entry listing that
 * frame plays through this object's AudioSource.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoundFrame{

	public List<int> frames;

	public List<AudioClip> sound;

}

[RequireComponent(typeof(AudioSource))]
public class PlaySoundsOnFrames : MonoBehaviour {

	public List<SoundFrame> soundFrameList;

	public AudioType audioType;
	
	public AfterEffectAnimation anim;

  public bool ControllingMultipleAEAnimations = false;
	
	void Awake(){

    // When set, Awake subscribes to nothing and the owner attaches an animation later with
    // SetNewAnimation.
    if (ControllingMultipleAEAnimations) return;

		if(anim == null){
			anim = GetComponent<AfterEffectAnimation>();
		}
		
		if(anim == null){
			Debug.LogWarning("No AfterEffectAnimation");
		}
		
		Init();
		
		anim.addEventListener("enter_frame", OnEnterFrame);
		
	}

  /// <summary>
  /// Adds a listener on the given animation, and any animation attached earlier keeps its own
  /// listener too.
  /// </summary>
  public void SetNewAnimation(AfterEffectAnimation aeAnim)
  {
    anim = aeAnim;

    anim.addEventListener("enter_frame", OnEnterFrame);
  }
	
	void OnEnterFrame(UnionAssets.FLE.CEvent e){
		
		foreach(SoundFrame s in soundFrameList){
		
			// Several entries may list the same frame, and each of them plays.
			if(s.frames != null && s.frames.Contains((int)e.data )){
				AudioSourceTypeUtils.PlayOneShotControlled( GetComponent<AudioSource>(), s.sound , audioType);
			}
			
		}
	}
	
	protected virtual void Init(){
	}
}
