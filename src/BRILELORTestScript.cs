/*
 * Logs the names of the rods in each detection or removal event from BRILELORManager.instance,
 * subscribing in Awake. Each frame it takes the manager's string form and logs it while any rods
 * are present. OnGUI draws that text at the top left and a label at each current rod's center.
 */
using System.Collections.Generic;
using UnityEngine;

public class BRILELORTestScript : MonoBehaviour
{
	private string currentRods;

	private void Awake()
	{
		BRILELORManager.instance.OnRodsDetected += OnRodsDetected;
		BRILELORManager.instance.OnRodsRemoved  += OnRodsRemoved;
	}

	private void OnRodsDetected(List<BRILELORFoundRod> foundRods)
	{
		string str = "Rods detected : { ";
		if (foundRods != null)
		{
			foreach (BRILELORFoundRod rod in foundRods)
			{
				str += rod.rod.name + " ";
			}
			str += " }";
		}
		
		Debug.Log(str);
	}

	private void OnRodsRemoved(List<BRILELORFoundRod> foundRods)
	{
		string str = "Rods removed : { ";
		if (foundRods != null)
		{
			foreach (BRILELORFoundRod rod in foundRods)
			{
				str += rod.rod.name + " ";
			}
			str += " }";
		}
		
		Debug.Log(str);
	}
	
	private void Update()
	{
		currentRods = BRILELORManager.instance.ToString();

		if (BRILELORManager.instance.currentRods.Count > 0)
		{
			Debug.Log(currentRods);
		}
	}

	private void OnGUI()
	{
		GUI.Label(new Rect(10, 10, 500, 200), currentRods);

		foreach (BRILELORFoundRod foundRod in BRILELORManager.instance.currentRods)
		{
			Vector2 pos = foundRod.center;
			// Screen and touch positions count y up from the bottom while GUI rectangles count
			// down from the top, so y is flipped against Screen.height.
			GUI.Label(new Rect(pos.x, Screen.height - foundRod.center.y, 500, 200), foundRod.rod.ToString());
		}
	}
}
