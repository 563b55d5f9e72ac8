/*
 * Draws a button that switches between the two named scenes. In any other scene a press does
 * nothing.
 */
using UnityEngine;

public class ButtonManager : MonoBehaviour {
        
	void OnGUI() {
		
		if(GUI.Button(new Rect(2,2,200, 80), "Change Scene")) {
			if(Application.loadedLevelName == "New Ocean") {
				Application.LoadLevel ("Island Environment");
			}
			else if (Application.loadedLevelName == "Island Environment") {
				Application.LoadLevel ("New Ocean");
			}
		}
	
	}
}
