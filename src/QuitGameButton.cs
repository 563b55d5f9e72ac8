using UnityEngine;

public class QuitGameButton : MonoBehaviour 
{
	void OnMouseDown() 
	{
		// Input is turned off on press; in TAP_MODE the early return leaves it to InputManager.Update,
		// which turns it back on at the release.
		InputManager.inputEnabled = false;
	}

	void OnMouseUp() 
	{
		if (InputManager.instance.eGameType == InputManager.eGAMETYPE.TAP_MODE)
			return;

		InputManager.instance.AskDisengagement();
		InputManager.inputEnabled = true;
	}
}
