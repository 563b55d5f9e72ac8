/*
 * Draws a centered IMGUI button every GUI pass and, when it is pressed, dispatches a "click" event
 * carrying "hello".
 */
using UnityEngine;

public class Button : UnionAssets.FLE.EventDispatcher {

	public static Button instance;

	public float w = 150;

	public float h = 50;

	void Awake(){
		instance = this;
	}

	void OnGUI(){
		Rect rect = new Rect( (Screen.width-w)/2f, (Screen.height-h)/2f,w,h); 
		if( GUI.Button( rect, "click me" )){
			dispatch("click","hello");
		}
	}

}
