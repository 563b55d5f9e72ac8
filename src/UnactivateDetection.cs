/*
 * Reports a tap on the scene object and turns input detection off while the press lasts, then
 * turns it back on at release.
 */
using UnityEngine;

public class UnactivateDetection : MonoBehaviour 
{

	void OnMouseDown()
	{
		print("UnactivateDetection");

		BRILELORManager.instance.TapObjectInScene();

		InputManager.inputEnabled = false;
	}

	void OnMouseUp()
	{
		print("ReactivateDetection");

		InputManager.inputEnabled = true;

	}

}
