/*
 * Swings the object along one axis between targetAngle minus and plus _currentAmplitude by
 * chaining iTween MoveTo calls. Each tween's oncomplete starts an ActualRotate coroutine that,
 * after delay, starts the tween to the opposite side and may play a sound. Wobble(false) stops the
 * tweens and that coroutine. Starting while the rotation lies beyond amplitude begins wider and
 * narrows back through UpdateAmplitude.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WanderAround : MonoBehaviour {

	[Header("Axis")]
	public Axis axis = Axis.Z;
	public enum Axis {X, Y, Z};
	string axisString
	{
		get {
			switch (axis) {
			case Axis.X: return "x";
			case Axis.Y: return "y";
			case Axis.Z: return "z";
			default: return "z";
			}
		}
	}

	[Header("Sound")]
	public List<AudioClip> sndWobbleLeft;
	public float delaySndWobbleLeft;
	public List<AudioClip> sndWobbleRight;
	public float delaySndWobbleRight;

	[Header("Values")]
	public iTween.EaseType easeType = iTween.EaseType.linear;
	public float time = .765f;
	public float targetAngle = 0;
	/// <summary>
	/// Offset of the chosen Euler angle from targetAngle, with values above 180 folded negative:
	/// eulerAngles.z 350 and targetAngle 0 give -10.
	/// </summary>
	float angle
	{
		get {
			float res;
			switch (axis) {
			case Axis.X: res = transform.rotation.eulerAngles.x - targetAngle; break;
			case Axis.Y: res = transform.rotation.eulerAngles.y - targetAngle; break;
			case Axis.Z: res = transform.rotation.eulerAngles.z - targetAngle; break;
			default: res = transform.rotation.eulerAngles.z - targetAngle; break;
			}
			if (res > 180) res -= 360;
			return res;
		}
	}
	public float amplitude = 20f;
	public float timeRand = 0;
	
	float _currentAmplitude;

	public float speedBack = 5;

	public bool wobbleAtStart = false;

	void Awake() {
		_currentAmplitude = amplitude;
		// Randomizes this instance's swing duration once, by up to timeRand/2 either way.
		time += Random.Range(-timeRand/2, timeRand/2);
	}

	void Start() {
		if (wobbleAtStart) Wobble (true);
	}

	public bool isLocal = false;
	public float delay = 0;

	public void Wobble(bool enable, bool comeBack = true, bool inertia = true) {
		if (enable) {
			if (inertia && Mathf.Abs(angle) > Mathf.Abs (amplitude)) {
				// Begins from the offset minus one swing's worth of speedBack, never below
				// amplitude: angle 60, amplitude 20, speedBack 5 and time .765 give 56.175.
				float startAmplitude = Mathf.Max (Mathf.Abs (amplitude), Mathf.Abs (angle) - speedBack * time);
				UpdateAmplitude (startAmplitude);
				iTween.ValueTo (gameObject, iTween.Hash ("from", startAmplitude, "to", amplitude, "speed", speedBack, "onupdate", "UpdateAmplitude", "easetype", easeType));
				if (angle < 0)
					RotateRight ();
				else
					RotateLeft ();
			} else {
				iTween.MoveTo (gameObject, iTween.Hash (axisString,  _currentAmplitude + targetAngle, "time", time * .5f, "easetype", easeType, "oncomplete", "RotateLeft", "islocal", isLocal));
			}
		} else {
			iTween.Stop (gameObject);
			// Stopping by name works here because RotateLeft and RotateRight start the coroutine
			// by its name.
			StopCoroutine ("ActualRotate");
			if (comeBack) iTween.MoveTo (gameObject, iTween.Hash (axisString,   targetAngle, "time", .2f, "easetype", easeType, "islocal", isLocal));
		}
	}

	void RotateLeft() {
		StartCoroutine ("ActualRotate", true);
	}

	void RotateRight() {
		StartCoroutine ("ActualRotate", false);
	}

	IEnumerator ActualRotate(bool left) {
		yield return new WaitForSeconds(delay);
		// _currentAmplitude is read at each swing, so the ValueTo from Wobble narrows later
		// swings; oncomplete names the opposite side to continue the chain.
		iTween.MoveTo (gameObject, iTween.Hash (axisString, (left ? -1 : 1) * _currentAmplitude + targetAngle, "time", time, "easetype", easeType, "oncomplete", left ? "RotateRight" : "RotateLeft", "islocal", isLocal));
		if(left && sndWobbleLeft != null && sndWobbleLeft.Count > 0 || !left && sndWobbleRight != null && sndWobbleRight.Count > 0) {
			yield return new WaitForSeconds(left ? delaySndWobbleLeft : delaySndWobbleRight);
			AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source, left ? sndWobbleLeft : sndWobbleRight);
		} else yield return null;
	}

	void UpdateAmplitude(float value) {
		_currentAmplitude = value;
	}
}
