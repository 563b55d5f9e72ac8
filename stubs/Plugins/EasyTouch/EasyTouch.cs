// Stand-in for the EasyTouch plugin: EasyTouch, the touch events it raises from the engine's input.
using System.Collections.Generic;
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void DoubleTapHandler(Gesture gesture);
    public delegate void SwipeHandler(Gesture gesture);
    public delegate void DragHandler(Gesture gesture);

    public static event TouchStartHandler On_TouchStart;
    public static event TouchUpHandler On_TouchUp;
    public static event DoubleTapHandler On_DoubleTap;
    public static event SwipeHandler On_Swipe;
    public static event DragHandler On_Drag;

    // Pixels a finger must move from its start before the touch becomes a drag (begun on an
    // object) or a swipe (begun on nothing).
    const float StationaryTolerance = 15f;
    // A release within this time of the touch start, without a drag or swipe, is a tap.
    const float LongTapTime = 1f;
    // A second tap by the same finger within this time of the first is a double tap.
    const float DoubleTapTime = 0.3f;

    class Finger
    {
        public int index;
        public Vector2 startPosition;
        public Vector2 position;
        public float startTime;
        public bool moved;
        public GameObject pickedObject;
    }

    static readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();
    static readonly Dictionary<int, float> lastTapTime = new Dictionary<int, float>();
    static int lastFrame;

    static EasyTouch()
    {
        EngineHost.BeforeUpdate += UpdateTouches;
    }

    static void UpdateTouches()
    {
        // A frame count that did not advance means the engine was reset: fingers held before are gone.
        if (Time.frameCount <= lastFrame)
        {
            fingers.Clear();
            lastTapTime.Clear();
        }
        lastFrame = Time.frameCount;

        // Touches when there are any; otherwise the mouse's left button as finger 0, as in the editor.
        var down = new Dictionary<int, Vector2>();
        var ended = new HashSet<int>();
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                down[touch.fingerId] = touch.position;
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    ended.Add(touch.fingerId);
                }
            }
        }
        else if (Input.GetMouseButton(0))
        {
            down[0] = Input.mousePosition;
        }

        foreach (var pair in down)
        {
            Finger finger;
            if (!fingers.TryGetValue(pair.Key, out finger))
            {
                finger = new Finger { index = pair.Key, startPosition = pair.Value, position = pair.Value, startTime = Time.realtimeSinceStartup };
                finger.pickedObject = PickObject(pair.Value);
                fingers[pair.Key] = finger;
                if (On_TouchStart != null) On_TouchStart(MakeGesture(finger, Vector2.zero));
            }
            else
            {
                Vector2 delta = pair.Value - finger.position;
                finger.position = pair.Value;
                if (!finger.moved && (finger.position - finger.startPosition).magnitude > StationaryTolerance)
                {
                    finger.moved = true;
                }
                if (finger.moved && delta != Vector2.zero)
                {
                    Gesture gesture = MakeGesture(finger, delta);
                    if (finger.pickedObject != null)
                    {
                        if (On_Drag != null) On_Drag(gesture);
                    }
                    else if (On_Swipe != null)
                    {
                        On_Swipe(gesture);
                    }
                }
            }
        }

        var lifted = new List<Finger>();
        foreach (var finger in fingers.Values)
        {
            if (!down.ContainsKey(finger.index) || ended.Contains(finger.index))
            {
                lifted.Add(finger);
            }
        }
        foreach (var finger in lifted)
        {
            fingers.Remove(finger.index);
            if (On_TouchUp != null) On_TouchUp(MakeGesture(finger, Vector2.zero));
            float now = Time.realtimeSinceStartup;
            if (finger.moved || now - finger.startTime > LongTapTime)
            {
                continue;
            }
            float last;
            if (lastTapTime.TryGetValue(finger.index, out last) && now - last <= DoubleTapTime)
            {
                lastTapTime.Remove(finger.index);
                if (On_DoubleTap != null) On_DoubleTap(MakeGesture(finger, Vector2.zero));
            }
            else
            {
                lastTapTime[finger.index] = now;
            }
        }
    }

    static Gesture MakeGesture(Finger finger, Vector2 delta)
    {
        return new Gesture
        {
            fingerIndex = finger.index,
            position = finger.position,
            deltaPosition = delta,
            pickedObject = finger.pickedObject
        };
    }

    // The object under the screen point: a 3D collider hit by the camera ray, else a 2D collider
    // at the world point.
    static GameObject PickObject(Vector2 screenPosition)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return null;
        }
        RaycastHit hit;
        if (Physics.Raycast(cam.ScreenPointToRay(screenPosition), out hit))
        {
            return hit.collider.gameObject;
        }
        Collider2D collider2D = Physics2D.OverlapPoint(cam.ScreenToWorldPoint(screenPosition));
        return collider2D != null ? collider2D.gameObject : null;
    }
}
