/*
 * Cycles a SpriteRenderer through the sprites array, one frame every timeframe seconds, looping
 * forever.
 */
using UnityEngine;

public class USpriteAnim : MonoBehaviour 
{
	public Sprite[] sprites;

	public float timeframe = 0.1f;

	int index = 0;

	// Use this for initialization
	void Start () 
	{
		Play();
	}

	void Play()
	{
		index = 0;

		NextFrame();
	}

	void NextFrame()
	{
		GetComponent<SpriteRenderer>().sprite = sprites[index];

		// Wraps around; with 4 sprites the order is 0, 1, 2, 3, 0. At least one sprite is needed.
		index = (index + 1) % sprites.Length;

		Invoke("NextFrame", timeframe);

	}

}
