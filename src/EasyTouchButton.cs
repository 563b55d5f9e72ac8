/*
 * On-screen vowel button that stands in for a detected letter rod. Start subscribes to EasyTouch
 * touch starts and sets the label. A touch on this object, debounced through a timestamp on
 * ExaminationController, bounces the label and sends a one-rod list to ExaminationController and,
 * if present, to Tongue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class EasyTouchButton : MonoBehaviour {
	public rodLetters targetLetter;
	public TextMeshPro label;

	private Vector3 _initialScale = Vector3.one;

	public enum rodLetters  {a,e,i,o,u};

	void OnDestroy () {
		EasyTouch.On_TouchStart -= On_TouchStart;
	}

	void OnEnable () {
		// Stopping the tween and restoring the scale here keeps a label that was disabled
		// mid-bounce from coming back enlarged.
		iTween.Stop (label.gameObject);
		label.gameObject.transform.localScale = _initialScale;
	}

	private IEnumerator ScaleUp () {
		iTween.Stop (label.gameObject);
		iTween.ScaleTo(label.gameObject, iTween.Hash("name","scaleUpOnGrab","scale",new Vector3(1.45f*_initialScale.x ,1.45f*_initialScale.y  , 1),"isLocal",false,"time",0.25f,"easetype",iTween.EaseType.easeInOutBounce));
		// Waiting just past the 0.25 s tween lets the grow finish before the shrink; with scale 1
		// the label goes to 1.45 and back.
		yield return new WaitForSeconds (0.26f);
		ScaleDown ();
	}

	private void ScaleDown () {
		iTween.Stop (label.gameObject);
		iTween.ScaleTo(label.gameObject, iTween.Hash("name","scaleUpOnGrab","scale",new Vector3(_initialScale.x,_initialScale.y ,1),"isLocal",false,"time",0.25f,"easetype",iTween.EaseType.easeInOutBounce));
	}
		
	private void On_TouchStart(Gesture gesture){
		if (gesture.pickedObject!=null && gesture.pickedObject == gameObject) {
			//debounce so you can't spam it
			if (Time.time < ExaminationController.instance.timeFingerModeButtonsWereLastUsed+0.5f) {
				return;
			}
			// The timestamp is shared by all such buttons, so a press at 10.0 makes every button
			// ignore touches until 10.5.
			ExaminationController.instance.timeFingerModeButtonsWereLastUsed = Time.time;
			StopCoroutine ("ScaleUp");
			StartCoroutine ("ScaleUp");

			List<BRILELORFoundRod> foundRods = new List<BRILELORFoundRod> ();
			BRILELORRod rod = new BRILELORRod ();
			int rodNumber = 0;
			switch (targetLetter) {
			case rodLetters.a:
				// Vowels map in order to rod numbers 1 to 5: a, e, i, o, u.
				rodNumber = 1;
				break;
			case rodLetters.e:
				rodNumber = 2;
				break;
			case rodLetters.i:
				rodNumber = 3;
				break;
			case rodLetters.o:
				rodNumber = 4;
				break;
			case rodLetters.u:
				rodNumber = 5;
				break;
			}
			rod.number = rodNumber;

			foundRods.Add (new BRILELORFoundRod (rod));

			ExaminationController.instance.HandleRodsDetected (foundRods);

			if(Tongue.instance){
				Tongue.instance.HandleOnRodsDetected (foundRods);
			}

		}
	}

	void Start () {
		EasyTouch.On_TouchStart += On_TouchStart;

		if (targetLetter == rodLetters.a) {
			label.text = "a";
		}
		if (targetLetter == rodLetters.e) {
			label.text = "e";
		}
		if (targetLetter == rodLetters.i) {
			label.text = "i";
		}
		if (targetLetter == rodLetters.o) {
			label.text = "o";
		}
		if (targetLetter == rodLetters.u) {
			label.text = "u";
		} 

	}


}
