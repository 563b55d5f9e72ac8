/*
 * Stores alpha, duration and delay settings for an in-game and an in-world look, and gets an
 * AlphaTweenable for this object lazily.
 */
using UnityEngine;

public class TransparentWhileGame : MonoBehaviour 
{
	public float alphaInWorld = 1f, alphaInGame;
	public float timeInGame = 1.7f, timeInWorld = 1.5f;
	public float delayInGame, delayInWorld;

	private bool skipFirstTime;

	AlphaTweenable _alphaTweenable;
	AlphaTweenable alphaTweenable
	{
		get
		{
			// Fetched or added on first access, then cached for later reads.
			if(_alphaTweenable == null)
			{
				_alphaTweenable = Utils.GetOrAddComponent<AlphaTweenable>(this);
			}

			return _alphaTweenable;
		}
	}
}
