/*
 * Relays a click on this object's collider, detected by Unity's OnMouseUpAsButton, to every
 * handler on onClick; Get reuses an existing listener or adds one.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class EventListener : MonoBehaviour {

	public delegate void VoidDelegate();
	public VoidDelegate onClick;

	void OnClick () {
		if (onClick != null) onClick();
	}

	void OnMouseUpAsButton() {
		OnClick ();
	}

	public static EventListener Get ( GameObject go ) {
		EventListener listener = go.GetComponent<EventListener>();
		if ( listener == null ) listener = go.AddComponent<EventListener>();
		return listener;
	}
}
