/*
 * At Awake, sets every material on this object's renderer to a queue made of the chosen base plus
 * an offset.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class RenderQueueAdapter : MonoBehaviour
{
	public enum RenderTarget
	{
		FarBackground = 10,
		Background = 1000,
		Geometry = 2000,
		Transparent = 3000,
		Overlay = 4000,
	}

	public RenderTarget _target = RenderTarget.FarBackground;

	public int renderQueue = 0;

	void Awake()
	{
		foreach (Material material in GetComponent<Renderer>().materials)
		{
			// Example: Transparent with renderQueue 5 gives 3005.
			material.renderQueue = (int)_target + renderQueue;
		}
	}
}
