/*
 * Eases the scale toward touchedScale while Dragging reports a finger down, otherwise toward
 * untouchedScale; Disabled freezes it.
 */
using UnityEngine;

public class TouchScaler : MonoBehaviour 
{
	public enum State
	{
		Disabled,
		Untouched,
		Touched
	};

	public Dragging dragging;

	public Vector3 touchedScale;
	public Vector3 untouchedScale;
	
	public State state;
	
	float speed = 5;
	
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (state == State.Disabled)
			return;
		
		if (dragging.fingerIsDown)
			state = State.Touched;
		else
			state = State.Untouched;
	
		Vector3 scale = untouchedScale;
	
		if (state == State.Touched)
			scale = touchedScale;
		
		// Each frame closes speed times deltaTime of the remaining gap, about 8% at 60 fps.
		Vector3 thisFrameScale = Vector3.Lerp(transform.localScale, scale, speed * Time.deltaTime);
		
		transform.localScale = thisFrameScale;
	}
}
