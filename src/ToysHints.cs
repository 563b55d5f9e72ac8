/*
 * Shows hint pulses over a row of toy images. Start hides every toy at once (alpha 0, scale 1.4).
 * ShowCoroutine then gives each toy in turn a fade-in-and-shrink followed by a fade-out-and-grow,
 * starting each toy delayBetweenToys seconds after the previous one.
 */
using UnityEngine;
using System.Collections;

public class ToysHints : MonoBehaviour 
{
	public AlphaTweenable[] toys;

	public float timeFade = 1f, delayBeforeShow = 5f;

	public float repeatRate = 5f, delayBetweenToys = 0.3f;

	void HideImmediate()
	{
		foreach(var toy in toys)
		{
			toy.UpdateAlpha(0f);
			// 1.4 is the hidden scale; the show animation shrinks from it to 1.
			toy.transform.localScale = Vector3.one * 1.4f;
		}

	}

	void Hide()
	{
		foreach(var toy in toys)
		{
			toy.TweenAlpha(0f, timeFade, 0f, iTween.EaseType.linear);
			Utils.GetOrAddComponent<ScaleTweenable>(toy).TweenScale(1.4f, timeFade, 0f, iTween.EaseType.linear);
		}

	}

	void Show()
	{
		// Started by name, so StopCoroutine with the same string can stop it.
		StartCoroutine("ShowCoroutine");
	}

	IEnumerator ShowCoroutine()
	{
		float toyDelay = 0f;

		foreach(var toy in toys)
		{
			// With timeFade 1, a toy fades in and shrinks from 1.4 to 1 over 0–1 s. It grows back
			// to 1.4 over 1.05–2.05 s and fades out over 1.1–2.1 s, and the next toy starts 0.3 s
			// later.
			toy.TweenAlpha(1f,    timeFade, 0f, 				 			   iTween.EaseType.linear);
			toy.TweenAlphaFrom(1f, 0f,   timeFade, 0f + timeFade + 0.1f,   iTween.EaseType.linear);
			Utils.GetOrAddComponent<ScaleTweenable>(toy).TweenScaleFrom(1f, 1.4f, timeFade, 0f + timeFade + 0.05f, iTween.EaseType.linear);
			Utils.GetOrAddComponent<ScaleTweenable>(toy).TweenScaleFrom(1.4f, 1f, timeFade, 0f,   iTween.EaseType.linear);
			
			yield return new WaitForSeconds(delayBetweenToys);
		}	

	}

	// Use this for initialization
	void Start () 
	{
		HideImmediate();

	}
}
