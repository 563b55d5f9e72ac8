using UnityEngine;

/// <summary>
/// Animate a series of GameObject simulating frame animation.
/// </summary>
public class GOAnim : MonoBehaviour {

	public GameObject[] sprites;
	
	int index = 0;

	public float timeframe = 0.1f;

	public bool pingpong;

	bool back = false;
	
	void Start () {
		Play();
	}

	void Play () {
		index = 0;
		NextFrame();
	}

	/// <summary>
	/// Only sprites[index] stays active. With pingpong the index runs 0..n-1..0. Without it the
	/// index wraps to 0. The next frame is rescheduled every timeframe seconds.
	/// </summary>
	void NextFrame () {
		foreach (var go in sprites) {
			go.SetActive(false);
		}
		sprites[index].SetActive(true);
		if (back) {
			index --;
		} else {
			index ++;
		}
		// Direction turns as soon as index reaches the last slot, so the last frame is shown once
		// before counting down.
		if (pingpong && index>=sprites.Length-1) {
			back = true;
		} else if (!pingpong && index>=sprites.Length) {
			index = 0;
		} else if (index == 0 && back) { // Back at the first frame, play forward again
			back = false;
		}

		Invoke("NextFrame",timeframe);
	}
}
