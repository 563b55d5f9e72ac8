/*
 * Plays one hinge sound each time the rigidbody's angular speed rises past minVelocity, and
 * re-arms only after the speed falls below it again.
 */
using UnityEngine;

public class HingeJointAudio : RentazaMonoBehaviour
{
	public System.Collections.Generic.List<AudioClip> hingeSound;

	bool isMoving;

	public float minVelocity = 4;
	public float maxVolumeVelocity = 10;

	void Update() {
		var velocity = GetComponent<Rigidbody>().angularVelocity.magnitude;
		if(isMoving) {
			if(velocity < minVelocity) {
				isMoving = false;
			}
			return;
		}

		if(velocity >= minVelocity) {
			AudioSourceTypeUtils.PlayOneShotControlled(audioSource, hingeSound, AudioType.Sound);
			isMoving = true;
		}
		// Runs only while not moving, mapping speed from minVelocity to maxVolumeVelocity onto
		// volume 0.1 to 1, clamped; with defaults, speed 7 gives 0.55.
		audioSource.volume = Mathf.Lerp(0.1f, 1, Mathf.InverseLerp(minVelocity, maxVolumeVelocity, velocity));
	}
}
