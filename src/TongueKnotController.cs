/*
 * Lets a finger drag a knot object and bends the tongue sprite to follow it. Start collects the
 * deformer points that belong to this knot, records their offsets and subscribes to EasyTouch
 * events. A touch on the knot or its children records the finger and the grab offset, and drag and
 * swipe events for that finger then move the transform. Update notices any change of position and
 * pushes the offset from the start position into the deformer points. OnDestroy removes the event
 * handlers.
 */
using UnityEngine;

public class TongueKnotController : MonoBehaviour {

	private Vector2 dragStartPos;
	public int knotNumber;
	public Medvedya.SpriteDeformerTools.SpriteDeformerStatic spriteDeformerTongue;
	public SpriteRenderer myKnotSpriteRenderer;
	private TextMesh textMesh;
	
	private Vector3 orgPos;
	private Vector3 previousFramePos;
	
	private System.Collections.Generic.List<Medvedya.SpriteDeformerTools.SpritePoint> myDeformerPoints = new System.Collections.Generic.List<Medvedya.SpriteDeformerTools.SpritePoint>();
	private System.Collections.Generic.List<Vector2> myDeformerPointsOrgOffsets = new System.Collections.Generic.List<Vector2>();
	public Vector3 deltaPosition = Vector2.zero;
	
	public int fingerId = -1;
	public Vector2 hitOffset = new Vector2(0f, -.1f);
	
	public void SetDraggingSupportEnabled(bool shouldBeEnabled)
	{
		if(shouldBeEnabled)
		{
			EasyTouch.On_TouchStart += On_TouchStart;
			EasyTouch.On_TouchUp += On_TouchUp;
			EasyTouch.On_Swipe += On_Swipe;
			EasyTouch.On_Drag += On_Drag;
		}
		else
		{
			EasyTouch.On_TouchStart -= On_TouchStart;
			EasyTouch.On_TouchUp -= On_TouchUp;
			EasyTouch.On_Swipe -= On_Swipe;
			EasyTouch.On_Drag -= On_Drag;
		}
	}
	
	void OnDestroy()
	{
		SetDraggingSupportEnabled(false);
	}
	
	void On_Drag(Gesture gesture)
	{
		// Only the finger recorded in On_TouchStart or InitTouch may drag, and only while the
		// picked object is this knot or one of its children.
		if (gesture.pickedObject.transform.IsChildOf(gameObject.transform) && fingerId == gesture.fingerIndex)
		{
			Vector3 mousePos = gesture.GetTouchToWorldPoint(gesture.pickedObject.transform.position);
			Vector3 knotPosition = this.transform.position;
			// The knot follows the finger while it stays under 0.95 units from where the touch
			// began; once it goes past, the drag handler unsubscribes itself until the next touch
			// start adds it back.
			if (Vector2.Distance(new Vector2(knotPosition.x, this.transform.position.y), dragStartPos) < .95f)
			{
				transform.position = mousePos - deltaPosition;
			}
			else
			{
				EasyTouch.On_Drag -= On_Drag;
			}
		}
	}
	
	void On_Swipe(Gesture gesture)
	{
		if (fingerId == gesture.fingerIndex)
		{
			Vector3 mousePos = gesture.GetTouchToWorldPoint(transform.position);
			transform.position = mousePos - deltaPosition;
		}
	}
	
	void On_TouchStart(Gesture gesture)
	{
		if (gesture.pickedObject != null &&
		    gesture.pickedObject.transform.IsChildOf(gameObject.transform))
		{
			AudioLib.instance.PlaySFXTapTongue();
		
			Vector3 dragStart = gesture.GetTouchToWorldPoint(5);						
			dragStartPos = new Vector2(dragStart.x, dragStart.y);
			
			Debug.Log("onTouchStart()");
			// Reset dragging
			EasyTouch.On_Drag -= On_Drag;
			EasyTouch.On_Drag += On_Drag;
			fingerId = gesture.fingerIndex;
		
			Vector3 touchPoint = gesture.GetTouchToWorldPoint(gesture.pickedObject.transform.position);						
			// Keeps the grab offset so the knot holds its place under the finger instead of
			// jumping its centre to the touch point.
			deltaPosition = touchPoint - transform.position;
		}
	}
	
	void On_TouchUp(Gesture gesture)
	{
		if (gesture.fingerIndex == fingerId)
		{
			fingerId = -1;
		}
	}
	
	void UpdateDeformer(int knotNumber, Vector3 knotOffset)
	{
		for (int i=0; i<myDeformerPoints.Count; i++)
		{
			Medvedya.SpriteDeformerTools.SpritePoint point = myDeformerPoints[i];
			
			Vector2 point2d = spriteDeformerTongue.SpritePositionToGlobal(point.spritePosition);
			Vector2 point2 = new Vector2(point2d.x, point2d.y);
			
			// Every matched point gets the same offset, built from the knot's movement; a movement
			// of (4, 0) gives the global point (-2, -4), which is turned into sprite space and has
			// the point's starting offset taken off.
			Vector2 newOffset = spriteDeformerTongue.GlobalPositionToSpritePosition(new Vector2(knotOffset.x/4f-3f, knotOffset.y-4f)) - myDeformerPointsOrgOffsets[i];
			point.offset2d = newOffset;
			spriteDeformerTongue.dirty_offset = true;
		}
	}
	
	void Update ()
	{
		if(transform.position != previousFramePos)
		{
			Vector3 deltaPos = transform.position - orgPos;
		
			UpdateDeformer(knotNumber, deltaPos);
			previousFramePos = transform.position;
		}
	}
	
	public void InitTouch(int fingerIndex)
	{
		fingerId = fingerIndex;
		// The finger number shows on the knot's TextMesh label, where it has one.
		textMesh = GetComponentInChildren<TextMesh>();
		if(textMesh != null) textMesh.text = fingerId.ToString();
	}
	
	void Start () 
	{
		myDeformerPoints = new System.Collections.Generic.List<Medvedya.SpriteDeformerTools.SpritePoint>();
		myKnotSpriteRenderer = GetComponent<SpriteRenderer>();
		myKnotSpriteRenderer.enabled = false;
		
		foreach(Medvedya.SpriteDeformerTools.SpritePoint point in spriteDeformerTongue.points)
		{
			// Points are matched by name, so knotNumber 2 takes every point named knot2.
			if(point.name == "knot"+knotNumber)
			{
				myDeformerPoints.Add(point);
				myDeformerPointsOrgOffsets.Add(new Vector2(point.offset2d.x, point.offset2d.y));
			}
		}
		
		orgPos = transform.position;
		previousFramePos = transform.position;
		
		SetDraggingSupportEnabled(true);		
	}
}
