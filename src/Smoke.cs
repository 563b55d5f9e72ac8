/*
 * Drifts a smoke object from side to side and slowly turns it, then destroys its parent after
 * lifeTime seconds.
 */
using UnityEngine;
using System.Collections;

public class Smoke : MonoBehaviour
{
	public float amplitude = 1.0f;
	public float speed = 0.05f;
	public float lifeTime = 30.0f;

	IEnumerator Start()
	{
		// The countdown starts now, so the 7 second wait counts toward the lifetime.
		Destroy(transform.parent.gameObject, lifeTime);

		yield return new WaitForSeconds(7.0f);

		bool right = Random.value > 0.5f;
		// The first leg uses half the amplitude, going from 0 to plus or minus half of it. Each
		// oncomplete then flips the direction and swings to the full amplitude on the other side.
		Move (right, amplitude * 0.5f);


		iTween.RotateBy(gameObject, iTween.Hash( "z", Random.Range(-30.0f, 30.0f), "time", 80.0f, "easetype", iTween.EaseType.linear));
	}
	
	void Move(bool right)
	{
		Move(right, amplitude);
	}

	void Move(bool right, float distance)
	{
		// Because this is zero, the random term adds nothing to the target.
		float randomOffset = 0.0f;
		iTween.MoveTo(gameObject, iTween.Hash("x", ((right? 1 : -1) * distance)  + Random.Range(-distance * randomOffset, distance * randomOffset ), "speed", speed, "easetype", iTween.EaseType.easeInOutSine, "islocal", true, "oncomplete", "Move", "oncompleteparams", right? false : true));
	}
}
