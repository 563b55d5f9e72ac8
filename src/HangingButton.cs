/*
 * Lets the player drag a button that hangs from a Wobbly. Pressing stops its wobble and plays a
 * drag sound, dragging rotates the hang toward the pointer around its starting position, and
 * releasing restarts the wobble.
 */
using UnityEngine;


[RequireComponent (typeof(AudioSource))]
public class HangingButton : MonoBehaviour {

	public Wobbly hang;

	public AudioClip soundDrag;

	private Vector3 _hangPos;

	public float decalFromTrigoZero = 90;

	private Vector3 screenPoint;

	private Vector3 offset;

	void Awake(){
		_hangPos = hang.transform.position;
	}

	void OnMouseDown() {
		hang.Wobble(false, false, true);
		screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
		offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
		AudioSourceTypeUtils.PlayOneShotControlled(GetComponent<AudioSource>(),soundDrag);
	}

	void OnMouseDrag() {
		Vector3 newMousePosition = Input.mousePosition;
		Vector3 touchTargetPos;
		Vector3 curScreenPoint = new Vector3(newMousePosition.x, Input.mousePosition.y, screenPoint.z);
		touchTargetPos = Camera.main.ScreenToWorldPoint(curScreenPoint);
		// rotValue is BRILELORUtils.SignedAngle of the offset from the hang's start point, plus
		// decalFromTrigoZero. The rotation changes only while rotValue lies strictly between -80
		// and 80; otherwise the hang keeps its last angle.
		Vector2 delta = touchTargetPos - _hangPos;
		float rotValue = BRILELORUtils.SignedAngle( delta ) + decalFromTrigoZero;
		if ( rotValue > -80 && rotValue < 80 ) {
			hang.transform.rotation = Quaternion.Euler ( 0 , 0 , rotValue );
		}
	}

	void OnMouseUp() {
		hang.Wobble(true, true, true);
	}
}
