/*
 * While enabled, a coroutine runs one step every timeBetweenInstantiations seconds. For
 * OnTheInstantiator it spawns the prefab at this object's position and rotation; for OnTheScreen
 * it spawns it at a random screen x, keeping this object's y and z. If overrideScale is set, the
 * spawned object's local scale is replaced.
 */
using UnityEngine;
using System.Collections;

public class Instantiator : MonoBehaviour {

	public enum Type {
		OnTheInstantiator,
		OnTheScreen,
		InRange
	}
	public Type instantiationPlace;
	public GameObject prefab;
	public float timeBetweenInstantiations = 3;
	public bool overrideScale;
	public Vector3 scale = Vector3.one;

	IEnumerator Play()
	{
		while (true) {
			GameObject go = null;
			if (instantiationPlace == Type.OnTheInstantiator) {
				go = Instantiate(prefab,transform.position,transform.rotation);
			} else if (instantiationPlace == Type.OnTheScreen) {
				go = Instantiate(prefab,new Vector3(MathUtils.RandomXOnScreen(),transform.position.y,transform.position.z),transform.rotation);
			}
			if (overrideScale && go != null) {
				go.transform.localScale = scale;
			}
			yield return new WaitForSeconds(timeBetweenInstantiations);
		}
	}


	void OnEnable()
	{
		// Started by name so that OnDisable can stop it by the same name.
		StartCoroutine("Play");
	}

	void OnDisable()
	{
		StopCoroutine("Play");
	}
}
