/*
 * Turns mouse or touch input into per-finger touch records each frame and passes them to objects
 * under the pointer. Every press, hold or release is raycast from the main camera; hits on the
 * interactable layer get TouchDown, TouchDrag or TouchUp through their InteractableObject, and a
 * hit on the reference layer gives a world position flattened to z = 0. The records go into a
 * static list cleared at the start of each Update, so GetTouchInfo sees only the latest frame's
 * touches.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchInput : MonoBehaviour 
{
	public enum TouchState
	{
		None = 0,
		TouchDown = 1,
		TouchDrag = 2,
		TouchUp = 3,
	}
	
	public class TouchInfo
	{
		public Vector3 referenceWorldPosition;
		public Vector2 screenPosition;
		public TouchInput.TouchState touchState;
		public int fingerID;
	}

	public const int INTERACTABLE_LAYER = 20;
	public const int REFERENCE_LAYER = 21;
	
	/// <summary>
	/// Off by default, so only Input.touches are read unless this is set true.
	/// </summary>
	bool useMouse = false;
	
	/// <summary>
	/// Raised on each mouse press, so each press gets a new ID from 1 upward and its drags and
	/// release reuse it.
	/// </summary>
	int currentTouchNumber = 0;
	
	static List<TouchInput.TouchInfo> touches = new List<TouchInput.TouchInfo>();

	void Start () 
	{
	}
	
	void Update() 
	{
		touches.Clear();
		
		if (useMouse)
		{
			if(Input.GetMouseButtonDown(0))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				// Every hit within 1000 units is returned, not just the nearest, so stacked
				// objects all receive the event.
				RaycastHit[] hits = Physics.RaycastAll(ray, 1000);
								
				currentTouchNumber++;
				
				TouchInput.TouchInfo touchInfo = new TouchInfo();
				touchInfo.referenceWorldPosition = GetReferencePosition(hits);
				touchInfo.fingerID = currentTouchNumber;
				touchInfo.touchState = TouchState.TouchDown;
				touches.Add(touchInfo);
				
				SendTouchEvents(touchInfo, hits);
			}
			else if(Input.GetMouseButtonUp(0))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit[] hits = Physics.RaycastAll(ray, 1000);
				
				TouchInput.TouchInfo touchInfo = new TouchInfo();
				touchInfo.referenceWorldPosition = GetReferencePosition(hits);
				touchInfo.fingerID = currentTouchNumber;
				touchInfo.touchState = TouchState.TouchUp;
				touches.Add(touchInfo);
				
				SendTouchEvents(touchInfo, hits);
			}
			else if(Input.GetMouseButton(0))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit[] hits = Physics.RaycastAll(ray, 1000);
				
				TouchInput.TouchInfo touchInfo = new TouchInfo();
				touchInfo.referenceWorldPosition = GetReferencePosition(hits);
				touchInfo.fingerID = currentTouchNumber;
				touchInfo.touchState = TouchState.TouchDrag;
				touches.Add(touchInfo);
				
				SendTouchEvents(touchInfo, hits);
			}
		}
		else
		{
			foreach (Touch touch in Input.touches) 
			{
				if(touch.phase == TouchPhase.Began)
				{
					Ray ray = Camera.main.ScreenPointToRay(touch.position);
					RaycastHit[] hits = Physics.RaycastAll(ray, 1000);
					
					TouchInput.TouchInfo touchInfo = new TouchInfo();
					touchInfo.referenceWorldPosition = GetReferencePosition(hits);
					touchInfo.fingerID = touch.fingerId;
					touchInfo.touchState = TouchState.TouchDown;
					touches.Add(touchInfo);
					
					SendTouchEvents(touchInfo, hits);
				}
				else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					Ray ray = Camera.main.ScreenPointToRay(touch.position);
					RaycastHit[] hits = Physics.RaycastAll(ray, 1000);
					
					TouchInput.TouchInfo touchInfo = new TouchInfo();
					touchInfo.referenceWorldPosition = GetReferencePosition(hits);
					touchInfo.fingerID = touch.fingerId;
					touchInfo.touchState = TouchState.TouchUp;
					touches.Add(touchInfo);
					
					SendTouchEvents(touchInfo, hits);
				}
				else if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
				{
					Ray ray = Camera.main.ScreenPointToRay(touch.position);
					RaycastHit[] hits = Physics.RaycastAll(ray, 1000);
					
					TouchInput.TouchInfo touchInfo = new TouchInfo();
					touchInfo.referenceWorldPosition = GetReferencePosition(hits);
					touchInfo.fingerID = touch.fingerId;
					touchInfo.touchState = TouchState.TouchDrag;
					touches.Add(touchInfo);
					
					SendTouchEvents(touchInfo, hits);
				}
			}
		}
	}
	
	void SendTouchEvents(TouchInput.TouchInfo theTouchInfo, RaycastHit[] theHits)
	{
		// Objects on the interactable layer must carry an InteractableObject, since its method is
		// called straight on the result of GetComponent.
		foreach(RaycastHit hit in theHits)
		{
			if (hit.collider.gameObject.layer == INTERACTABLE_LAYER)
			{	
				InteractableObject interactableObject = hit.collider.gameObject.GetComponent<InteractableObject>();
				
				// Down
				if (theTouchInfo.touchState == TouchState.TouchDown)
				{
					interactableObject.TouchDown(hit.point, theTouchInfo.fingerID);
				}
				// Drag
				else if (theTouchInfo.touchState == TouchState.TouchDrag)
				{
					interactableObject.TouchDrag(hit.point, theTouchInfo.fingerID);
				}
				// Up
				else if (theTouchInfo.touchState == TouchState.TouchUp)
				{
					interactableObject.TouchUp(hit.point, theTouchInfo.fingerID);
				}
			}
		}
	}
	
	Vector3 GetReferencePosition(RaycastHit[] theHits)
	{
		Vector3 position = Vector3.zero;
		foreach(RaycastHit hit in theHits)
		{
			// Later matching hits overwrite earlier ones and RaycastAll gives no ordering, so with
			// several reference hits any one may win; with none the result is zero.
			if (hit.collider.gameObject.layer == REFERENCE_LAYER)
			{	
				position = hit.point;
				position.z = 0;
			}
		}
		
		return position;
	}
	
	/// <summary>
	/// Returns the last record for that finger ID, or null if none; a caller that runs before this
	/// frame's Update still sees the previous frame's records.
	/// </summary>
	public static TouchInput.TouchInfo GetTouchInfo(int theFingerID)
	{
		TouchInput.TouchInfo returnTouch = null;
		
		foreach (TouchInput.TouchInfo touch in touches)
		{
			if (touch.fingerID == theFingerID)
			{
				returnTouch = touch;
			}
		}
		
		return returnTouch;
	}
}
