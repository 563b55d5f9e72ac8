/*
 * Starts an endless, constant-speed iTween rotation about one chosen axis when the object starts.
 */
using UnityEngine;
using System.Collections;

public class AutoRotate : MonoBehaviour
{
    public Axis axis;
    public float speed = 1f;

    public enum Axis
    {
        X,
        Y,
        Z
    }

    void Start()
    {
        Hashtable ht = new Hashtable();
        switch(axis)
        {
            case Axis.X:
                ht.Add("x", 359f);
                break;
            case Axis.Y:
                ht.Add("y", 359f);
                break;
            // Z and any unexpected enum value both fall through to the Z rotation.
            default:
                ht.Add("z", 359f);
                break;
        }

        // Giving speed instead of time lets iTween derive the duration from the rotation amount.
        // The loop type restarts the tween each time it ends, so the spin never stops.
        ht.Add("speed", speed);
        ht.Add("easetype", iTween.EaseType.linear);
        ht.Add("looptype", iTween.LoopType.loop);

        iTween.RotateBy(gameObject, ht);
    }
}
