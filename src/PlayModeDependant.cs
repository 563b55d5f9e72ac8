/*
 * Turns its object off at start unless its mode matches whether BRILELORManager is using rods.
 */
using UnityEngine;

public class PlayModeDependant : MonoBehaviour {
	public enum Type
	{
		FingerMode,
		ToyMode
	}
	public Type activateIn;

	// Use this for initialization
	void Start () {
		bool toyMode = BRILELORManager.instance.withRods;
		gameObject.SetActive( (activateIn == Type.FingerMode && !toyMode) || (activateIn==Type.ToyMode && toyMode) );
	}
}
