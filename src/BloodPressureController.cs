/*
 * Runs the blood pressure cuff step as a small state machine. Begin arms it and Update counts down
 * timers. Pump plays one squeeze of the bulb, lowering the dial target and inflating the strap. A
 * touch or drag while waiting starts a pump at once. If the player does nothing, the timers start
 * pumps on their own until the minimum count is reached, and then Finish sends the instrument back
 * to the tray. Every path into Pump checks the state first, and Pump sets Animating before its
 * first yield, so only one pump runs at a time.
 */
using UnityEngine;
using System.Collections;

public class BloodPressureController : InteractableObject
{
    public enum State
    {
        Disabled,
        WaitingForInput,
        Animating,
        WaitingAfterPump,
        Finished
    }

    public AudioClip cuffInflateClip;
    public AudioClip cuffDeflateClip;
    public Vector3 trayPosition;
    public Vector3 trayAngles;
    public ExaminationController examinationController;
    public GameObject bloodPressurePump;
    public RadialDial bloodPressureDial;
    public GameObject strap;

    public State state;
    private int numberOfPumps;
    private bool hasPlayedFinishIndicator;

    /// <summary>
    /// Touches stop starting pumps once 6 have been counted, and automatic pumping continues while
    /// fewer than 3 have been counted.
    /// </summary>
    private int minimumNumberOfPumps = 3;
    private int maximumNumberOfPumps = 6;
    private float waitingAfterPumpTimer = 1;
    private float waitingForInputTimer = 2;
    /// <summary>
    /// Dial target starts at the resting value -80 and drops 40 per pump, so three pumps take it to
    /// -200 and six to -320.
    /// </summary>
    private float dialPosition = -80;

    
	public void Begin()
    {
        state = State.WaitingForInput;
        bloodPressureDial.isActive = true;
    }

    private void Finish()
    {
        state = State.Finished;
        StartCoroutine(examinationController.ReturnBloodPressureToTray(trayPosition, trayAngles));
    }

	private void Update()
    {
        // Fires the completion indicator once, as soon as the third pump is counted, whatever the
        // current state.
        if(!hasPlayedFinishIndicator && numberOfPumps >= minimumNumberOfPumps)
        {
            hasPlayedFinishIndicator = true;
            ExaminationController.instance.OnInstrumentActionComplete(transform.position);
        }

        if(state == State.Disabled)
        {
            // Held at the resting value every frame while disabled.
            bloodPressureDial.target = -80;
        }

        if (state == State.WaitingForInput)
        {
            // Gives the player 2 seconds after Begin before Pump starts by itself.
            waitingForInputTimer -= Time.deltaTime;
            if (waitingForInputTimer < 0)
            {
                StartCoroutine(Pump());
            }
        }
        else if(state == State.WaitingAfterPump)
        {
            waitingAfterPumpTimer -= Time.deltaTime;
            if(waitingAfterPumpTimer < 0)
            {
                // After each pump's one-second pause, pumping continues automatically until the
                // minimum is met, and the third counted pump ends the step here.
                if (numberOfPumps < minimumNumberOfPumps)
                {
                    StartCoroutine(Pump());
                }
                else
                {
                    Finish();
                }
            }
        }
	}

    private IEnumerator Pump()
    {
        state = State.Animating;

        iTween.ScaleTo(bloodPressurePump, iTween.Hash("scale", new Vector3(0.5f, 1.4f, 1.4f), "time", 0.5f));
        yield return new WaitForSeconds(0.25f);

        StartCoroutine(InflateStrap());

        // Example: from -80 the first pump sets -120. The needle runs there fast at speed 240,
        // then eases back 30 to -90 at speed 50, giving a bounce per squeeze.
        dialPosition -= 40f;
        if(dialPosition < -320)
        {
            dialPosition = -320;
        }

        bloodPressureDial.speed = 240;
        bloodPressureDial.target = dialPosition;

        // Uses the first sound in the current step's instrument list, so that list needs at least
        // one entry.
        AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[0]);

        yield return new WaitForSeconds(0.25f);

        iTween.ScaleTo(bloodPressurePump, iTween.Hash("scale", new Vector3(1.4f, 1.4f, 1.4f), "time", 0.5f));

        yield return new WaitForSeconds(0.25f);

        bloodPressureDial.speed = 50f;
        bloodPressureDial.target = dialPosition + 30;

        yield return new WaitForSeconds(0.3f);

        // The count only rises after the full 1.05 seconds of animation, so a pump in progress
        // does not count toward either limit yet.
        waitingAfterPumpTimer = 1;
        numberOfPumps++;

        state = State.WaitingAfterPump;
    }

    private IEnumerator InflateStrap()
    {
        // Both scales come from the strap's scale when the pump starts, so each inflate and settle
        // is relative to wherever the previous pump left it.
        Vector3 inflatedScale = strap.transform.localScale * 1.05f;
        Vector3 deflatedScale = strap.transform.localScale * 1.03f;

        AudioLib.instance.PlaySFX(cuffInflateClip);
        iTween.ScaleTo(strap, iTween.Hash("scale", inflatedScale, "time", 0.5f, "islocal", true));

        // Waits just past the 0.5 second inflate tween before starting the slower one-second
        // settle.
        yield return new WaitForSeconds(0.51f);

        AudioLib.instance.PlaySFX(cuffDeflateClip);
        iTween.ScaleTo(strap, iTween.Hash("scale", deflatedScale, "time", 1f, "islocal", true));
    }

    /// <summary>
    /// Touches are ignored while a pump animates or after finishing, and each accepted touch adds
    /// one pump, up to six in total.
    /// </summary>
    public override void TouchDown(Vector3 theWorldPosition, int theTouchNumber)
    {
        if (state == State.WaitingForInput || state == State.WaitingAfterPump)
        {
            if (numberOfPumps < maximumNumberOfPumps)
            {
                StartCoroutine(Pump());
            }
        }
    }

    /// <summary>
    /// Same rule as TouchDown, so dragging over the bulb starts a new pump as soon as the previous
    /// one reaches WaitingAfterPump.
    /// </summary>
    public override void TouchDrag(Vector3 theWorldPosition, int theTouchNumber)
    {
        if (state == State.WaitingForInput || state == State.WaitingAfterPump)
        {
            if (numberOfPumps < maximumNumberOfPumps)
            {
                StartCoroutine(Pump());
            }
        }
    }
}
