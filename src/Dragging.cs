/*
 * Moves an object with a touch that began on it, keeping its offset from the finger and optionally
 * clamping x and y. TouchDown records the touch number and both start positions, Update follows
 * that touch each frame, and BreakCurrentTouch rebases the drag mid-gesture.
 */
using UnityEngine;

/// <summary>
/// Simple UnityGUIDrag script that moves a controller when the users drags on its area.
/// </summary>
public class Dragging : InteractableObject {


	/// <summary>
	/// Whether or not the user can drag the controller.
	/// </summary>
	public bool canDrag = false;

	/// <summary>
	/// Increments once per TouchDown accepted while canDrag is set; this class never resets it.
	/// </summary>
	[System.NonSerialized]
	public int numberOfInteractions = 0;

	[System.NonSerialized]
	public bool fingerIsDown = false;

	public bool limitX;
	public bool limitY;

	/// <summary>
	/// Clamp bounds used when minTarget is null; otherwise minTarget and maxTarget positions are
	/// used, so both need to be set together.
	/// </summary>
	public Vector3 minPosition;
	public Vector3 maxPosition;

	public Transform minTarget;
	public Transform maxTarget;
	
	int currentTouchNumber;

	/// <summary>
	/// Set by an accepted TouchDown and cleared when that touch ends, so only a touch that began
	/// on the object moves it.
	/// </summary>
	bool touchBeganOnObject;

	Vector3 touchStartPosition;
	Vector3 objectStartPosition;
	Vector3 currentTouchPosition;

	//----------

	void Update(){

		if(canDrag){

			var touchInfo = TouchInput.GetTouchInfo(currentTouchNumber);
			
			if(touchInfo != null && touchBeganOnObject){
			
				currentTouchPosition = touchInfo.referenceWorldPosition;
				
				// Only x and y follow the finger; z keeps its start value. Example: object at
				// (1,0), touch began at (2,2), now at (3,1.5): delta (1,-0.5) gives (2,-0.5).
				var theTargetPosition = objectStartPosition;
				var theTouchDelta = currentTouchPosition - touchStartPosition;
				
				theTargetPosition.x += theTouchDelta.x;
				theTargetPosition.y += theTouchDelta.y;

				if(limitX){
					if(minTarget == null){
						theTargetPosition.x = Mathf.Clamp(theTargetPosition.x, minPosition.x, maxPosition.x);
					}else{
						theTargetPosition.x = Mathf.Clamp(theTargetPosition.x, minTarget.position.x, maxTarget.position.x);
					}
				}

				if(limitY){
					if(minTarget == null){
						theTargetPosition.y = Mathf.Clamp(theTargetPosition.y, minPosition.y, maxPosition.y);
					}else{
						theTargetPosition.y = Mathf.Clamp(theTargetPosition.y, minTarget.position.y, maxTarget.position.y);
					}
				}

				this.transform.position = theTargetPosition;

				fingerIsDown = true;
				touchBeganOnObject = touchInfo.touchState != TouchInput.TouchState.TouchUp;
				
			}else{
			
				// A lost touch clears fingerIsDown but leaves the object where it is.
				fingerIsDown = false;
				touchBeganOnObject = false;
				
			}
			
		}else{
		
			fingerIsDown = false;
			// A touch held while dragging is off still moves the object once it is back on.
			if(TouchInput.GetTouchInfo(currentTouchNumber) == null){
				touchBeganOnObject = false;
			}

		}
		
	}

	//----------

	public override void TouchDown (Vector3 theWorldPosition, int theTouchNumber){

		if(!canDrag) return;

		numberOfInteractions++;

		currentTouchNumber = theTouchNumber;
		
		var theTouchInfo = TouchInput.GetTouchInfo(currentTouchNumber);
		if(theTouchInfo != null){
			touchStartPosition = theTouchInfo.referenceWorldPosition;
		}
		
		objectStartPosition = this.transform.position;

		fingerIsDown = true;
		touchBeganOnObject = true;

	}

	//----------

	public void BreakCurrentTouch(){

		// Rebasing both start points makes later deltas count from here, so the object does not
		// jump when the drag goes on.
		objectStartPosition = this.transform.position;
		touchStartPosition = currentTouchPosition;
	}
}
