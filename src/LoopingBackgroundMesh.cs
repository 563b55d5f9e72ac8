using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class LoopingBackgroundMesh : MonoBehaviour
{

	public float parallaxFactor = 1;

	private LoopingEnvironment _environment;
	private Material _material;
	private Transform _transform;

	private void Awake()
	{
		_environment = LoopingEnvironment.instance;
		_material = GetComponent<MeshRenderer>().material;
		_transform = transform;
	}
	
	// Update is called once per frame
	void Update()
	{
		// We still don't know what is the offset: avoid.
		if(float.IsNaN(_environment.targetDeltaX))
			return;

		// Moves against the target's movement this frame while scrolling the texture, so the
		// surface looks to travel by parallaxFactor.
		_transform.Translate(Vector3.left * _environment.targetDeltaX);
		_material.mainTextureOffset += Vector2.right * _environment.targetDeltaX * parallaxFactor;
	}
}
