/*
 * Passes the mouse press on its collider to listeners of onMouseDown, so other objects can react to
 * a touch without a script of their own on the collider.
 */
using System;
using UnityEngine;

public class EventBasedCollider : MonoBehaviour
{
    public event Action onMouseDown;

    void OnMouseDown()
    {
        if (onMouseDown != null)
        {
            onMouseDown();
        }
    }
}
