/*
 * On its frame action, hands the clip list and audio type to AudioSourceTypeUtils to play on the
 * required AudioSource.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class PlaySoundOnFrame : AEAnimActionOnFrame {
	public List<AudioClip> sound;
	public AudioType audioType;

	override protected void Action(){
		AudioSourceTypeUtils.PlayOneShotControlled(GetComponent<AudioSource>(), sound, audioType);
	}
}
