// Stand-in for the NGUI plugin: UIScrollView, the moving content of a scrolled panel.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    [NonSerialized] bool mHasStart;
    [NonSerialized] Vector3 mStartPosition;

    void Awake()
    {
        RememberStart();
    }

    /// <summary>
    /// Scrolls back to the start: the content returns to where it was laid out.
    /// </summary>
    public void ResetPosition()
    {
        RememberStart();
        transform.localPosition = mStartPosition;
    }

    void RememberStart()
    {
        if (mHasStart)
            return;
        mHasStart = true;
        mStartPosition = transform.localPosition;
    }
}
