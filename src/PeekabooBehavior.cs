/*
 * Component added to an object at run time with a chosen behaviour. For FISH, Update logs a
 * message and starts the AnimateFish coroutine on every frame, and that coroutine ends at once.
 */
using UnityEngine;
using System.Collections;

public class PeekabooBehavior : MonoBehaviour 
{
	public enum PeekBehavior
	{
		FISH
	}

	// Parameters
	PeekBehavior peekBehavior;

	public static PeekabooBehavior CreateComponent(GameObject gObject, PeekBehavior behavior)
	{
		PeekabooBehavior peekaboo = gObject.AddComponent<PeekabooBehavior> ();
		peekaboo.peekBehavior = behavior;

		return peekaboo;
	}

	void Update()
	{
		switch (this.peekBehavior)
		{
			case PeekBehavior.FISH:
			{
				Debug.Log ("In FISH Behavior");
				StartCoroutine(AnimateFish());
			}
			break;
		}
		return;
	}

	private IEnumerator AnimateFish()
	{
		yield break;
	}
}
