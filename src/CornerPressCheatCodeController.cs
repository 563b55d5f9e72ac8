using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens the debug menu when the top-left 5% corner is held for more than 0.25 s. The menu flag
/// clears again after 6 s.
/// </summary>
public class CornerPressCheatCodeController : MonoBehaviour 
{
	float pressTime = 0.0f;
	bool validAreaForCheat = false;
	float cheatEnteredTime = 0.0f;

	bool isEditor = false;

	void Start () 
	{
		// The editor and desktop players have no touches; there the hold ends with the mouse button.
		isEditor = !Application.isMobilePlatform;
	}
	
	void Update () 
	{
		if (!GameSettings.cheatCodeEnteredDebugMenu)
		{
			//Check if mouse is in the top left corner of the screen
			if(Input.mousePosition.x < Screen.width * 0.05f)
			{
				if(Input.mousePosition.y > Screen.height - Screen.height*0.05f)
				{
					validAreaForCheat = true;
					
					if (Input.GetMouseButtonDown(0))
						pressTime = Time.time;
				}
				else
					validAreaForCheat = false;
			}
			else
				validAreaForCheat = false;

			if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
			{
				// On a device pressTime is reset whenever there are no touches, so the hold only
				// builds up while touching.
				if(validAreaForCheat && Time.time > pressTime+0.25f)
				{
					if(Input.mousePosition.x < Screen.width*0.5f)
					{
						if(Input.mousePosition.y > Screen.height - Screen.height*0.35f || Input.mousePosition.y > Screen.height*0.35f)
						{
							GameSettings.cheatCodeEnteredDebugMenu = true;
							cheatEnteredTime = Time.time;
						}
					}
				}
			}
		}

		if ((isEditor && Input.GetMouseButtonUp(0)) || (!isEditor && Input.touchCount < 1))
		{
			pressTime = Time.time;
			validAreaForCheat = false;
		}

		if (GameSettings.cheatCodeEnteredDebugMenu && Time.time > cheatEnteredTime + 6)
		{
			GameSettings.cheatCodeEnteredDebugMenu = false;
			validAreaForCheat = false;
		}
	}
}
