/*
 * NGUI helpers. isCursorOverOverlayUI tells whether the pointer (the first touch, else the mouse) is
 * over an NGUI widget's collider seen by one of the overlay cameras, that is any camera other than
 * the main one.
 */
using UnityEngine;

public static class NGUIUtils
{
    public static bool isCursorOverOverlayUI()
    {
        Vector3 pointer = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
        foreach (Camera camera in Camera.allCameras)
        {
            if (camera == Camera.main)
                continue;
            RaycastHit hit;
            if (Physics.Raycast(camera.ScreenPointToRay(pointer), out hit, Mathf.Infinity, camera.cullingMask)
                && hit.collider.GetComponentInParent<UIWidget>() != null)
            {
                return true;
            }
        }
        return false;
    }
}
