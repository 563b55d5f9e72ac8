/*
 * Each frame copies the target's local scale onto this object, multiplied axis by axis by
 * multiplier.
 */
using UnityEngine;

public class FollowScale : MonoBehaviour {

	
	public Transform target;
	
	Transform _transform;

	public Vector3 multiplier = Vector3.one;
	
	void Awake () {
		_transform = transform;
	}
	void Update () {
		_transform.localScale = Vector3.Scale(multiplier,target.localScale);
	}
}
