/*
 * Starts and freezes four Bug instances together. On the first enable only, it waits 2.5 seconds,
 * activates all four bugs and starts their jumping. The freeze methods forward the same call to
 * each bug in turn.
 */
using UnityEngine;
using System.Collections;

public class BugController : MonoBehaviour 
{
	public Bug bugA;
	public Bug bugB;
	public Bug bugC;
	public Bug bugD;

	int enableCount;

	IEnumerator BeginJumping()
	{
		yield return new WaitForSeconds(2.5f);

		bugA.gameObject.SetActive(true);
		bugB.gameObject.SetActive(true);
		bugC.gameObject.SetActive(true);
		bugD.gameObject.SetActive(true);

		bugA.BeginJumping();
		bugB.BeginJumping();
		bugC.BeginJumping();
		bugD.BeginJumping();
	}

	void OnEnable()
	{
		// Counting enables means disabling and re-enabling never restarts the jumping.
		enableCount++;
		if(enableCount==1)
		{
			StartCoroutine(BeginJumping());
		}
	}

	public void FreezeBugs()
	{
		bugA.Freeze();
		bugB.Freeze();
		bugC.Freeze();
		bugD.Freeze();
	}
	
	public void MoveToFreezePositions()
	{
		bugA.MoveToFreezePosition();
		bugB.MoveToFreezePosition();
		bugC.MoveToFreezePosition();
		bugD.MoveToFreezePosition();
	}
	
	public void TurnOnFreeze()
	{
		bugA.TurnOnFreeze();
		bugB.TurnOnFreeze();
		bugC.TurnOnFreeze();
		bugD.TurnOnFreeze();
	}
}
