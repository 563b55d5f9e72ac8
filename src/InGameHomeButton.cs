/*
 * On click, stops the settings panel's auto-close timer and disables its own collider against
 * repeat clicks. It then shrinks itself and each toDisappear object, staggered by 0.15 s, and
 * fades out to the current level in demo mode or to the Title scene otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameHomeButton : MonoBehaviour {

	public InGameSettingsButton settingsButton;

	public List<GameObject> toDisappear;

	void OnClick () {
		settingsButton.CancelTimer();
		GetComponent<Collider>().enabled = false;
		this.GetOrAddComponent<ScaleTweenable>().TweenScale(0,0.25f,0,iTween.EaseType.easeInBack);
		if (toDisappear != null) {
			for (int i=0;i<toDisappear.Count;i++) {
				GameObject g = toDisappear[i];
				g.GetOrAddComponent<ScaleTweenable>().TweenScale(0,0.25f,0.15f*(i+1),iTween.EaseType.easeInBack);
			}
		}
		if(UserSettings.ApplicationIsInDemoMode)
			FadeManager.FadeOutToNextlevel(0,Application.loadedLevel);
		else
			FadeManager.FadeOutToNextlevel(0, "Title");
	}

	void OnPress(bool isPressed){
		if(isPressed){
		BRILELORManager.instance.TapObjectInScene();

		}
		InputManager.inputEnabled = !isPressed;
	}
}
