/*
 * Base class for per-instrument behaviour. InstrumentController reads its flags and timings and
 * calls its three empty hooks, which subclasses override.
 */
using UnityEngine;

public class InstrumentAction : MonoBehaviour
{
    public InstrumentController instrumentController;
    public bool canSkipActionWithSuccess;

    [System.NonSerialized]
    public bool actionWasSuccessful;

    public bool canBeInterrupted;
    public float timeToWaitForActionAtStart = 2f;
    public float timeToWaitForActionStartAfterTouchUp = 1f;

    public virtual void BeginFromStart()
    {
    }

    public virtual void BeginAfterDrag()
    {
    }

    public virtual void Interrupt()
    {
    }
}
