/*
 * Swings one local scale axis back and forth around targetAngle, by plus and minus the current
 * amplitude. It uses iTween tweens whose completion callbacks call RotateLeft and RotateRight in
 * turn. Wobble starts or stops the swing; when started far past the amplitude, it tweens the
 * amplitude down to its set value while swinging.
 */
using UnityEngine;

public class ScaleLoop : MonoBehaviour {

	public enum Axis { X, Y, Z };

	public float targetAngle = 0f;
	public float time = 0.765f;
	public float timeRand = 0f;
	public float amplitude = 20f;
	public float speedBack = 5f;
	public iTween.EaseType easeType = iTween.EaseType.linear;

	public Axis axis = Axis.Z;
	
	public bool wobbleAtStart;
	public bool isLocal = false;
	
	float _currentAmplitude;
	void Awake(){
		_currentAmplitude = amplitude;
		// Example: time 0.765 with timeRand 0.2 becomes a value from 0.665 to 0.865, set once per
		// instance.
		time += Random.Range(-timeRand/2f, timeRand/2f);
	}

	void Start(){
		if( wobbleAtStart ){
			Wobble(true,true,true);
		}
	}
	
	private string axisString{
		get{ 
			switch (axis) {
			case Axis.X:	return "x";
			case Axis.Y:	return "y";
			case Axis.Z:	
			default:
				return "z";
			}
		}
	}

	/// <summary>
	/// Offset of the chosen scale component from targetAngle.
	/// </summary>
	private float angle{
		get{
			float angle;
			
			switch( axis ){
				case Axis.X: angle = transform.localScale.x - targetAngle; break;
				case Axis.Y: angle = transform.localScale.y - targetAngle; break;
				case Axis.Z:
				default:
					angle = transform.localScale.z - targetAngle; break;
			}
			
			return angle;
		}
	}
	
	public void Wobble(bool enable, bool comeBack=true, bool inertia=true)
	{
		if( enable ){
			if( inertia && Mathf.Abs(angle) > Mathf.Abs(amplitude) ){
				// Example: with amplitude 20, offset 40, speedBack 5 and time 0.765, the swing
				// starts at 36.175 and is tweened down to 20.
				float tempAmplitude = Mathf.Max( Mathf.Abs(amplitude), Mathf.Abs(angle) - speedBack * time );
				UpdateAmplitude(tempAmplitude);
				iTween.ValueTo(gameObject, iTween.Hash("from", tempAmplitude, "to", amplitude, "speed", speedBack, "onupdate", "UpdateAmplitude", "easetype", easeType));
				
				// Swings toward the side opposite the current offset.
				if( angle < 0 ){
					RotateRight();
				}
				else{
					RotateLeft();
				}
				
			}else{
				// Goes to plus the amplitude in half a swing time, and then the left-right chain
				// begins.
				iTween.ScaleTo(gameObject, iTween.Hash( axisString, (_currentAmplitude) + targetAngle, "time", time*0.5f, "easetype", easeType, "oncomplete", "RotateLeft", "islocal", isLocal));
			}
		}else{
			// Stops every iTween on this object, which ends the callback chain.
			iTween.Stop(gameObject);
			if( comeBack ){
				iTween.ScaleTo(gameObject, iTween.Hash( axisString, targetAngle, "time", 0.2f, "easetype", easeType, "islocal", isLocal));
			}
		}
	}
	
	//Private
	private void RotateLeft()
	{
		// Reads _currentAmplitude on each call, so a decaying amplitude shows swing by swing.
		iTween.ScaleTo(gameObject, iTween.Hash(axisString, -_currentAmplitude + targetAngle, "time", time, "easetype", easeType, "oncomplete", "RotateRight", "islocal", isLocal));
	}
	
	private void RotateRight()
	{
		iTween.ScaleTo(gameObject, iTween.Hash(axisString, _currentAmplitude + targetAngle, "time", time, "easetype", easeType, "oncomplete", "RotateLeft", "islocal", isLocal));
	}
	
	private void UpdateAmplitude(float value)
	{
		_currentAmplitude = value;
	}
}
