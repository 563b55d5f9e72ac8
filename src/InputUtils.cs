/*
 * Finds a current touch by finger id; throws InvalidOperationException when absent.
 */
using UnityEngine;
using System.Linq;

public static class InputUtils
{
    public static Touch GetTouchFromFingerId(int fingerId)
    {
        return Input.touches.First(touch => touch.fingerId == fingerId);
    }
}
