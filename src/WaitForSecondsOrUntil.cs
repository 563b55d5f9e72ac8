/*
 * Suspends a coroutine until scaled game time reaches a deadline fixed at construction or the
 * predicate returns true, whichever comes first.
 */
using System;
using UnityEngine;

public class WaitForSecondsOrUntil : CustomYieldInstruction
{
	Func<bool> m_Predicate;

	float endTime;
	
	public WaitForSecondsOrUntil(float seconds, Func<bool> predicate)
	{
		m_Predicate = predicate;
		endTime = Time.time + seconds;
	}
	
	public override bool keepWaiting
	{
		get { return Time.time < endTime && !m_Predicate(); }
	}
}
