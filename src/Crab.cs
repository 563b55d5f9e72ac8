/*
 * When something on the "Submarine" layer enters its trigger, the crab slides 5 units left with
 * wobbling legs and snaps both claws twice. It then slides back 5 units and rests 1 s. isOut
 * blocks a new run until the full sequence, about 4 s, has finished.
 */
using UnityEngine;
using System.Collections;

public class Crab : MonoBehaviour {

    public Wobbly[] legs;
    public RotationTweenable clawL;
    public RotationTweenable clawR;
    bool isOut = false;


	void OnTriggerEnter(Collider other) {
        // NameToLayer gives -1 for an unknown layer name, which matches no object.
        if (!isOut && other.gameObject.layer == LayerMask.NameToLayer("Submarine"))
            StartCoroutine(GoOut());
    }

    IEnumerator GoOut() {
        isOut = true;
        // MoveBy is relative, so the later +5 returns the crab to where it started.
        iTween.MoveBy(gameObject, iTween.Hash("x", -5f, "time", 1f, "easetype", iTween.EaseType.linear));
        foreach (Wobbly w in legs)
            w.Wobble(true,true,true);
        yield return new WaitForSeconds(1);
        foreach (Wobbly w in legs)
            w.Wobble(false, true, true);
        yield return new WaitForSeconds(.2f);
        // The claws open to -40 and +40 degrees over 0.2 s. The 0.22 s wait lets that finish
        // before they close over 0.05 s.
        clawL.TweenZRotation(-40, .2f, 0, iTween.EaseType.easeOutSine, false);
        clawR.TweenZRotation(40, .2f, 0, iTween.EaseType.easeOutSine, false);
        yield return new WaitForSeconds(.22f);
        clawL.TweenZRotation(0, .05f, 0, iTween.EaseType.linear, false);
        clawR.TweenZRotation(0, .05f, 0, iTween.EaseType.linear, false);
        yield return new WaitForSeconds(.1f);
        clawL.TweenZRotation(-40, .2f, 0, iTween.EaseType.easeOutSine, false);
        clawR.TweenZRotation(40, .2f, 0, iTween.EaseType.easeOutSine, false);
        yield return new WaitForSeconds(.22f);
        clawL.TweenZRotation(0, .05f, 0, iTween.EaseType.linear, false);
        clawR.TweenZRotation(0, .05f, 0, iTween.EaseType.linear, false);
        yield return new WaitForSeconds(.3f);
        iTween.MoveBy(gameObject, iTween.Hash("x", 5f, "time", 1f, "easetype", iTween.EaseType.linear));
        foreach (Wobbly w in legs)
            w.Wobble(true, true, true);
        yield return new WaitForSeconds(1);
        foreach (Wobbly w in legs)
            w.Wobble(false, true, true);
        yield return new WaitForSeconds(1);
        // Cleared only after the final 1 s rest, so triggers during the sequence are ignored.
        isOut = false;
    }
}
