/*
 * Hides a target object when the main camera moves farther than minDist away, and shows it again
 * when the camera comes near. A change happens only after the new condition has held for
 * safetyDelay seconds of real time. A static flag controls the whole feature and is off by
 * default; while it is off, every target is forced active. One instance draws a button that
 * toggles the flag for all instances.
 */
using UnityEngine;

public class UnactivateWhenFar : MonoBehaviour 
{
	static bool UNACTIVATION_ENABLED = false;

	Transform mainCam;

	Transform _targetTransform;
	float endSafetyDelay;
	bool isInSafetyDelay = false;

	public GameObject targetIfExternal;
	GameObject target;

	/// <summary>
	/// Squared distances are compared to avoid a square root; minDist 100 gives 10000. It is set in
	/// Awake, so later changes to minDist have no effect.
	/// </summary>
	float squareMinDist;

	public float safetyDelay = 0.5f;
	public float minDist = 100f;
		
	void Awake()
	{
		mainCam = Camera.main.transform;

		if(targetIfExternal == null)
		{
			target = this.gameObject;
		}
		else
		{
			target = targetIfExternal;
		}
		
		_targetTransform = target.transform;
		
		squareMinDist = minDist*minDist;
	}
	
	void Update()
	{
		if(!UNACTIVATION_ENABLED)
		{
			if(!target.activeSelf)
			{
				target.SetActive(true);
			}

			return;
		}
		
		// While active, a pending hide is cancelled if the camera comes back within range. While
		// inactive, a pending show is cancelled if the camera moves out again.
		float distToObjectSqr = (mainCam.position - _targetTransform.position).sqrMagnitude;
		
		if(target.activeSelf)
		{	
			if(isInSafetyDelay)
			{
				// Real time since startup ignores Time.timeScale, so the delay still runs while
				// the game is paused.
				if(Time.realtimeSinceStartup >= endSafetyDelay)
				{
					SwitchState();
				}
				else if(distToObjectSqr < squareMinDist)
				{
					CancelSwitch();
				}
			}
			else if(distToObjectSqr >= squareMinDist)
			{
				WaitAndSwitch();
			}
			
		}
		else
		{
			if(isInSafetyDelay)
			{
				if(Time.realtimeSinceStartup >= endSafetyDelay)
				{
					SwitchState();
				}
				else if(distToObjectSqr > squareMinDist)
				{
					CancelSwitch();
				}
			}
			else if(distToObjectSqr <= squareMinDist)
			{
				WaitAndSwitch();
			}
		}
		
	}
	
	void SwitchState()
	{
		target.SetActive(!target.activeSelf);
		
		isInSafetyDelay = false;
	}
	
	void CancelSwitch()
	{
		isInSafetyDelay = false;
	}
	
	void WaitAndSwitch()
	{
		endSafetyDelay = Time.realtimeSinceStartup + safetyDelay;
		
		isInSafetyDelay = true;
	}

	static UnactivateWhenFar GUIDrawer;

	void OnGUI()
	{
		// The first instance to run OnGUI draws the toggle, which keeps it to one button on
		// screen.
		if(GUIDrawer == null) GUIDrawer = this;

		if(GUIDrawer == this)
		{
			if(GUI.Button(new Rect(Screen.width * 0.85f,  Screen.height * 0.05f, Screen.width * 0.1f, Screen.height * 0.1f), (UNACTIVATION_ENABLED ? "Disable" : "Enable") + "\n disactivation\n optim"))
			{
				UNACTIVATION_ENABLED = !UNACTIVATION_ENABLED;
			}
		}
	}

}
