/*
 * At Start, begins an endlessly looping iTween punch-scale on this object, using amount equally on
 * all three axes and time as the duration.
 */
using UnityEngine;

public class PunchScale : MonoBehaviour {

    public float amount = 1.0f;
    public float time = 1.0f;

	// Use this for initialization
	void Start () {
        iTween.PunchScale(this.gameObject, iTween.Hash("amount", amount * Vector3.one, "time", time, "looptype", iTween.LoopType.loop));
	}
}
