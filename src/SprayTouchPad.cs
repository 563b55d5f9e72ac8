/*
 * Turns touch callbacks into a flag for each physics step: touchIsOn is true for a FixedUpdate
 * step only if TouchDown or TouchDrag arrived since the step before.
 */
using UnityEngine;

public class SprayTouchPad : InteractableObject {

    public bool touchIsOn = false;
    private bool touchHappenedThisFrame = false;

    private void FixedUpdate() {
        if (touchHappenedThisFrame) {
            touchIsOn = true;
        } else {
            touchIsOn = false;
        }
        // Clearing the latch means touches must keep arriving; once they stop, touchIsOn drops at
        // the next step.
        touchHappenedThisFrame = false;
    }

    public override void TouchDown(Vector3 theWorldPosition, int theTouchNumber) {
        touchHappenedThisFrame = true;
    }

    public override void TouchDrag(Vector3 theWorldPosition, int theTouchNumber) {
        touchHappenedThisFrame = true;
    }
}
