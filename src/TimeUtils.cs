/*
 * Waits the given seconds of real time, unaffected by Time.timeScale, yielding once per frame.
 */
using System.Collections;
using UnityEngine;

public static class TimeUtils
{
	public static IEnumerator WaitForRealSeconds(float time)
	{
		float start = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup < start + time)
		{
			yield return null;
		}
	}
}
