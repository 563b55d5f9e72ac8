// Stand-in for the NGUI plugin: UIToggle, a checkbox that flips on click and runs its onChange delegates.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    /// <summary>
    /// The toggle whose onChange delegates are running, else null.
    /// </summary>
    public static UIToggle current;

    /// <summary>
    /// The check mark: fully shown while the toggle is on, hidden while it is off.
    /// </summary>
    public UIWidget activeSprite;
    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [NonSerialized] bool mIsActive;
    [NonSerialized] bool mStarted;

    /// <summary>
    /// Before Start a value only sets the starting state, with no notification; after Start a
    /// change shows or hides the check mark and runs onChange.
    /// </summary>
    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted)
                startsActive = value;
            else if (value != mIsActive)
            {
                mIsActive = value;
                ShowState();
                UIToggle before = current;
                current = this;
                try
                {
                    EventDelegate.Execute(onChange);
                }
                finally
                {
                    current = before;
                }
            }
        }
    }

    void Start()
    {
        if (mStarted)
            return;
        mStarted = true;
        mIsActive = startsActive;
        ShowState();
    }

    void OnClick()
    {
        if (enabled)
            value = !value;
    }

    void ShowState()
    {
        if (activeSprite != null)
            activeSprite.alpha = mIsActive ? 1f : 0f;
    }
}
