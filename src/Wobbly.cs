/*
 * Rocks the object about one axis between targetAngle plus and minus _currentAmplitude by chaining
 * iTween RotateTo tweens. Each tween's oncomplete starts an ActualRotate coroutine that launches
 * the swing to the other side after delay and may play that side's sound. isWobbling makes
 * Wobble(true) and Wobble(false) act only on a change of state, and OnDisable resets it. When
 * scaleOnOneSide is set, LateUpdate scales and shades the sprite each frame in proportion to how
 * far the object leans.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Wobbly : MonoBehaviour {

	[Header("Axis")]
	public Axis axis = Axis.Z;
	public enum Axis {X, Y, Z};
	public iTween.EaseType easeType = iTween.EaseType.easeInOutSine;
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

	[Header("Content")]
	public bool scaleOnOneSide;
	Vector3 origScale;
	public float amountScale;
	public float amountDarken;
	SpriteRenderer spriteRenderer;	public bool startByLeft = false;
	public float time = .765f;
	public float targetAngle = 0;
	public float timeRand = 0;
	/// <summary>
	/// Reads local or world rotation to match the space the tweens use through islocal, then folds
	/// values above 180 to negative.
	/// </summary>
	float angle
	{
		get {
			float res;
			switch (axis) {
			case Axis.X: res = (isLocal ? transform.localRotation.eulerAngles.x : transform.rotation.eulerAngles.x) - targetAngle; break;
			case Axis.Y: res = (isLocal ? transform.localRotation.eulerAngles.y : transform.rotation.eulerAngles.y) - targetAngle; break;
			case Axis.Z: res = (isLocal ? transform.localRotation.eulerAngles.z : transform.rotation.eulerAngles.z) - targetAngle; break;
			default: res = (isLocal ? transform.localRotation.eulerAngles.z : transform.rotation.eulerAngles.z) - targetAngle; break;
			}
			if (res > 180) res -= 360;
			return res;
		}
	}
	public float amplitude = 20f;

	float _currentAmplitude;

	public float speedBack = 5;

	public bool wobbleAtStart = false;

	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer> ();
		_currentAmplitude = amplitude;
		time += Random.Range(-timeRand/2, timeRand/2);
		origScale = transform.localScale;
	}

	void Start() {
		if (wobbleAtStart) Wobble (true);
	}

	public bool isLocal = false;
	bool isWobbling = false;
	public float delay = 0;

	public void Wobble(bool enable, bool comeBack = true, bool inertia = true) {
		if (enable && !isWobbling) {
			// Read once so the inertia check and the chosen direction see the same offset.
			float tmpAngle = angle;
			if (inertia && Mathf.Abs(tmpAngle) > Mathf.Abs (amplitude)) {
				float startAmplitude = Mathf.Max (Mathf.Abs (amplitude), Mathf.Abs (tmpAngle) - speedBack * time);
				UpdateAmplitude (startAmplitude);
				// The amplitude decay always eases linearly, independent of easeType.
				iTween.ValueTo (gameObject, iTween.Hash ("from", startAmplitude, "to", amplitude, "speed", speedBack, "onupdate", "UpdateAmplitude", "easetype", iTween.EaseType.linear));
				if (tmpAngle < 0)
					RotateRight ();
				else
					RotateLeft ();
			} else {
				// The opening half-swing takes half of time to +amplitude, or to -amplitude with
				// startByLeft, then hands off to the opposite side's rotation.
				iTween.RotateTo (gameObject, iTween.Hash (axisString,  (!startByLeft ? _currentAmplitude : -_currentAmplitude)  + targetAngle, "time", time * .5f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", !startByLeft ? "RotateLeft" : "RotateRight", "islocal", isLocal));
			}
			isWobbling = true;
		} else if(!enable && isWobbling) {
			// Also cancels a pending delay or sound wait in ActualRotate, and any other coroutine
			// on this component.
			StopAllCoroutines();
			iTween.Stop (gameObject);
			if (comeBack) iTween.RotateTo (gameObject, iTween.Hash (axisString,   targetAngle, "time", .2f, "easetype", easeType, "islocal", isLocal));
			isWobbling = false;
		}
	}

	void RotateLeft() {
		StartCoroutine (ActualRotate(true));
	}

	void RotateRight() {
		StartCoroutine (ActualRotate (false));
	}

	void OnDisable() {
		// Stops the swing chain while disabled and clears isWobbling, so a later Wobble(true)
		// starts it again.
		StopAllCoroutines ();
		iTween.Stop (gameObject);
		isWobbling = false;
	}

	IEnumerator ActualRotate(bool left) {
		yield return new WaitForSeconds(delay);
		iTween.RotateTo(gameObject, iTween.Hash(axisString, (left ? -1 : 1) * _currentAmplitude + targetAngle, "time", time, "easetype", easeType, "oncomplete", left ? "RotateRight" : "RotateLeft", "islocal", isLocal));
		if(left && sndWobbleLeft != null && sndWobbleLeft.Count > 0 || !left && sndWobbleRight != null && sndWobbleRight.Count > 0) {
			yield return new WaitForSeconds(left ? delaySndWobbleLeft : delaySndWobbleRight);
			AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source, left ? sndWobbleLeft : sndWobbleRight);
		} else yield return null;
	}

	void UpdateAmplitude(float value) {
		_currentAmplitude = value;
	}

	void LateUpdate() {
		if (scaleOnOneSide) {
			// Scale follows the lean ratio: angle 10, amplitude 20 and amountScale .1 give 1.05
			// times the scale stored in Awake.
			transform.localScale = origScale * (1.0f + (angle / amplitude) * amountScale);
			if (spriteRenderer != null) {
				// Sets red, green and blue to the same factor and keeps alpha: angle -20,
				// amplitude 20 and amountDarken .3 give 0.7.
				var amount = 1.0f + (angle / amplitude) * amountDarken;
				var col = spriteRenderer.color;
				col.r = amount;
				col.b = amount;
				col.g = amount;
				spriteRenderer.color = col;
			}
		}
	}

}
