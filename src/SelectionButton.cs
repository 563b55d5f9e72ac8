/*
 * Gives press feedback by greying every sprite on this object and its children while held, and
 * restoring white on release or when enabled.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(SpriteRenderer))]
public class SelectionButton : MonoBehaviour
{
	private SpriteRenderer[] renderers;
	public AudioClip sound;

	void Awake()
	{
		renderers = GetComponentsInChildren<SpriteRenderer>();
	}

	void OnEnable()
	{
		foreach (SpriteRenderer _renderer in renderers)
			_renderer.color = Color.white;
	}

	void OnMouseDown()
	{

		AudioSourceTypeUtils.PlayOneShotControlled(GetComponent<AudioSource>(), sound);

		// The sound plays before this check, so a disabled component still makes it but keeps its
		// colour.
		if (!enabled) return;

		foreach (SpriteRenderer _renderer in renderers)
			_renderer.color = Color.gray;
	}

	void OnMouseUp()
	{
		if (!enabled) return;

		foreach (SpriteRenderer _renderer in renderers)
			_renderer.color = Color.white;
	}
}
