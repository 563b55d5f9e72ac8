/*
 * Turns the handheld activity indicator off through SetActivityIndicatorEnabled, where only false
 * has an effect; with both start flags set, the disable runs last.
 */
using UnityEngine;

public class ToggleActivityIndicator : MonoBehaviour
{
    public bool enableOnStart;
    public bool disableOnStart;

    void Start()
    {
        if(enableOnStart)
        {
            SetActivityIndicatorEnabled(true);
        }

        if(disableOnStart)
        {
            SetActivityIndicatorEnabled(false);
        }
    }

    public void SetActivityIndicatorEnabled(bool targetValue)
    {
        if(targetValue)
        {
        }
        else
        {
            Handheld.StopActivityIndicator();
        }
    }
}
