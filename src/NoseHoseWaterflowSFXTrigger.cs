/*
 * Plays the waterflow clip through AudioLib when TriggerWaterSFX is called.
 */
using UnityEngine;

public class NoseHoseWaterflowSFXTrigger : MonoBehaviour {

	public AudioClip sfxWaterflow;

    public void TriggerWaterSFX() {
		AudioLib.instance.PlaySFX(sfxWaterflow, false);
    }
}
