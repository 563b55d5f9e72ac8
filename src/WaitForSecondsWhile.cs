/*
 * Resumes a coroutine once the predicate has held for delay seconds of scaled time in a row. Any
 * frame where it is false restarts the countdown, so with a delay of 2 and a false result at 1.5 s
 * the wait lasts until 3.5 s.
 */
using System;
using UnityEngine;

public class WaitForSecondsWhile : CustomYieldInstruction
{
	Func<bool> m_Predicate;

	float delay;
	Action action;

	float lastStartTime = 0f;
	
	public WaitForSecondsWhile(float delay, Func<bool> predicate)
	{
		this.delay = delay;
		m_Predicate = predicate;

		InitializeTime();
	}
	
	public override bool keepWaiting
	{
		get 
		{
			// Evaluated each time Unity polls keepWaiting, once per frame.
			bool confirm = m_Predicate();

			if (!confirm)
				InitializeTime();

			return Time.time < lastStartTime + delay;
		}
	}

	private void InitializeTime()
	{
		lastStartTime = Time.time;
	}
}
