using UnityEngine;

public class VelocityTracker : MonoBehaviour
{
	private Transform _transform;
	private Vector3   _last = Vector3.zero;
	private Vector3   _delta = Vector3.zero;
	public  Vector3   _velocity = Vector3.zero;
	
	public Vector3 delta
	{
		get { return _delta; }
	}
	
	public Vector3 velocity
	{
		get { return _velocity; }
	}
	
	void Awake() 
	{
		_transform = transform;
		_last = _transform.position;
	}

	void Update()
	{
		Vector3 p = _transform.position;
		
		_delta = p - _last;
		_last = p;
		// Divides the per-frame movement by the frame time, giving units per second.
		_velocity = _delta / Time.deltaTime;
		
	}
}
