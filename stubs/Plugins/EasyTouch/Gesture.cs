// Stand-in for the EasyTouch plugin: Gesture, the finger state passed with each EasyTouch event.
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public Vector2 position;
    public Vector2 deltaPosition;
    public GameObject pickedObject;

    // The touch's screen position at depth z in front of the main camera.
    public Vector3 GetTouchToWorldPoint(float z)
    {
        return Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, z));
    }

    // The touch's screen position at the camera depth of the given world point.
    public Vector3 GetTouchToWorldPoint(Vector3 position3D)
    {
        Camera cam = Camera.main;
        return cam.ScreenToWorldPoint(new Vector3(position.x, position.y, cam.transform.InverseTransformPoint(position3D).z));
    }
}
