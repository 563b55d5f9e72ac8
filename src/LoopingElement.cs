/*
 * Keeps an element near the environment target along x. It jumps the element a whole looping-area
 * width whenever it drifts more than half a width away, and can also scroll it by the target's
 * per-frame movement times a parallax factor.
 */
using UnityEngine;

public class LoopingElement : MonoBehaviour
{
	public Transform targetIfExternal;
	public bool useCustomLoopingAreaSize = false;
	public float parallaxFactor = 0.0f;
	public float customLoopingAreaSize = 100.0f;

	private LoopingEnvironment _environment;
	private Transform _transform;
	/// <summary>
	/// Cached on first read from customLoopingAreaSize, even when the custom size is off.
	/// </summary>
	private float _customLoopingAreaHalfSize = float.NaN;

	// Properties
	//--------------------------------------------
	private float loopingAreaSize
	{
		get {
			return useCustomLoopingAreaSize ? customLoopingAreaSize : _environment.loopingAreaSize;
		}
	}

	public float loopingAreaHalfSize
	{
		get {
			if (float.IsNaN(_customLoopingAreaHalfSize)){
				_customLoopingAreaHalfSize = customLoopingAreaSize * 0.5f;
			}
			return useCustomLoopingAreaSize ? _customLoopingAreaHalfSize : _environment.loopingAreaHalfSize;
		}
	}
	// --------------------------------------------

	void Awake()
	{
		_environment = LoopingEnvironment.instance;

		// When targetIfExternal is set, that transform is moved instead of this one.
		if (targetIfExternal == null) {
			_transform = transform;
		}
		else {
			_transform = targetIfExternal;
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if( parallaxFactor != 0 ){
			_transform.Translate(Vector3.left * _environment.targetDeltaX * parallaxFactor);
		}

		// Closest point avoiding fewer bounds
		float distance =  _environment.target.position.x - _transform.position.x;

		// Example: with size 100, the target at x 120 and the element at 60, the distance 60
		// exceeds 50, so the element moves to 160 and is now 40 ahead. At most one jump happens
		// per frame.
		if( distance > loopingAreaHalfSize ){
			_transform.Translate(Vector3.right * loopingAreaSize, Space.World);
		}
		else if( distance < -loopingAreaHalfSize ){
			_transform.Translate(Vector3.left * loopingAreaSize, Space.World);
		}
	}
}
