/*
 * Base for touchable objects; TouchInput calls these three empty hooks, and subclasses override
 * them to react.
 */
using UnityEngine;

public class InteractableObject : MonoBehaviour 
{
	public virtual void TouchDown (Vector3 theWorldPosition, int theTouchNumber)
	{
	}
	
	public virtual void TouchDrag (Vector3 theWorldPosition, int theTouchNumber)
	{
	}
	
	public virtual void TouchUp (Vector3 theWorldPosition, int theTouchNumber)
	{
	}
}
