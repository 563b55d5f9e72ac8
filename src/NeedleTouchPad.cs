/*
 * Passes any touch on this pad to the needle action, which injects only while it is waiting.
 */
using UnityEngine;

public class NeedleTouchPad : InteractableObject {

    public NeedleAction needleAction;

    public override void TouchDown(Vector3 theWorldPosition, int theTouchNumber) {
        needleAction.TouchDown();
    }
}
