/*
 * A timer run as a coroutine through AddTimeout. Each cycle waits until the predicate has held for
 * delay seconds in a row, then invokes OnTrigger, and it loops only when repeating is set. Cancel
 * ends the loop before the next callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameTimeout
{
	public System.Action OnTrigger;
	public float         delay;
	public bool          repeating;
	public System.Func<bool> predicate = null;

	private bool isCanceled = false;

	public GameTimeout(float delay, System.Func<bool> predicate, System.Action callback, bool repeating)
	{
		this.delay   = delay;
		this.predicate = predicate;
		this.OnTrigger += callback;
		this.repeating = repeating;
	}

	public IEnumerator Start()
	{
		bool firstTime = true;

		while ((repeating || firstTime) && !isCanceled)
		{
			yield return new WaitForSecondsWhile(delay, predicate);

			// Checked again after the wait, so a Cancel during the wait suppresses the pending
			// callback.
			if (isCanceled)
				break;

			if (OnTrigger != null)
				OnTrigger();

			firstTime = false;
		}
	}

	public void Cancel()
	{
		isCanceled = true;
	}
}

public static class TimeoutExtensions
{
	public static GameTimeout AddTimeout(this MonoBehaviour component, float delay, System.Func<bool> predicate, System.Action callback, bool repeating)
	{
		GameTimeout timeout = new GameTimeout(delay, predicate, callback, repeating);

		// The coroutine belongs to this component, so Unity stops the timer when the component's
		// GameObject is deactivated or destroyed.
		component.StartCoroutine(timeout.Start());

		return timeout;
	}
}
