/*
 * While enabled, dragging a finger or the mouse moves the camera on this object so the world point
 * under the pointer stays under it. Only x and y change.
 */
using UnityEngine;

public class CameraDragger : MonoBehaviour
{
    Camera dragCamera;
    bool dragging;
    Vector3 lastPointer;

    void Awake()
    {
        dragCamera = GetComponent<Camera>();
    }

    void OnDisable()
    {
        dragging = false;
    }

    void Update()
    {
        Camera cam = dragCamera != null ? dragCamera : Camera.main;
        if (cam == null)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            dragging = true;
            lastPointer = Input.mousePosition;
        }
        else if (dragging && Input.GetMouseButton(0))
        {
            Vector3 pointer = Input.mousePosition;
            Vector3 delta = cam.ScreenToWorldPoint(lastPointer) - cam.ScreenToWorldPoint(pointer);
            delta.z = 0f;
            transform.position += delta;
            lastPointer = pointer;
        }
        else
        {
            dragging = false;
        }
    }
}
