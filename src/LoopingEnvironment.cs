/*
 * Measures how far the target moved along x each frame and shares that, with the looping area
 * size, through a lazily found single instance that the looping scripts read.
 */
using UnityEngine;

public class LoopingEnvironment : MonoBehaviour
{
	public Transform target;
	public float loopingAreaSize;

	private static LoopingEnvironment _instance;
	private float _loopingAreaHalfSize = float.NaN;
	private float _targetLastX = float.NaN;
	private float _targetDeltaX = 0;

	// Properties
	//--------------------------------------------
	public float loopingAreaHalfSize
	{
		get {
			if (float.IsNaN(_loopingAreaHalfSize)){
				_loopingAreaHalfSize = loopingAreaSize * 0.5f;
			}
			return _loopingAreaHalfSize;
		}
	}

	public float targetDeltaX
	{
		get {
			return _targetDeltaX;
		}
	}

	public static LoopingEnvironment instance
	{
		get {
			if( _instance == null ){
				// The first access searches the scene; later calls reuse the found instance.
				_instance = FindObjectOfType<LoopingEnvironment>();
			}
			return _instance;
		}
	}
	// --------------------------------------------

	void Awake()
	{
		// Seeding the last position makes the first delta zero instead of NaN.
		_targetLastX = target.position.x;
	}


	void Update()
	{
		// Readers in their own Update get this frame's or last frame's delta, depending on script
		// order.
		_targetDeltaX = (target.position.x - _targetLastX);
		_targetLastX = target.position.x;
	}
}
