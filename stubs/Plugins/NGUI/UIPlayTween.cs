// Stand-in for the NGUI plugin: UIPlayTween, which plays the tweens of a target object on a trigger or on Play.
using System;
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

namespace AnimationOrTween
{
    /// <summary>
    /// What starts a UIPlayTween: a click, any press change, or only a press down or release.
    /// </summary>
    public enum Trigger
    {
        OnClick,
        OnPress,
        OnPressTrue,
        OnPressFalse
    }
}

public class UIPlayTween : MonoBehaviour
{
    /// <summary>
    /// The object whose tweens play; this object when null.
    /// </summary>
    public GameObject tweenTarget;
    public int tweenGroup;
    public Trigger trigger = Trigger.OnClick;
    public Direction playDirection = Direction.Forward;
    public bool resetOnPlay;
    public bool resetIfDisabled;
    public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
    public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
    public bool includeChildren;

    /// <summary>
    /// Run once every tween started by the last play has finished.
    /// </summary>
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [NonSerialized] UITweener[] mTweens;
    [NonSerialized] int mActive;

    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
            Play(true);
    }

    void OnPress(bool isPressed)
    {
        if (!enabled)
            return;
        if (trigger == Trigger.OnPress || (trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed))
            Play(isPressed || trigger != Trigger.OnPress);
    }

    /// <summary>
    /// Plays the target's tweens of tweenGroup forward (or reversed, or toggled, as playDirection
    /// says). An inactive target is activated first only with EnableThenPlay; otherwise nothing
    /// plays.
    /// </summary>
    public void Play(bool forward)
    {
        mActive = 0;
        GameObject go = tweenTarget == null ? gameObject : tweenTarget;
        if (!NGUITools.GetActive(go))
        {
            if (ifDisabledOnPlay != EnableCondition.EnableThenPlay)
                return;
            NGUITools.SetActive(go, true);
        }
        mTweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
        if (mTweens.Length == 0)
        {
            if (disableWhenFinished != DisableCondition.DoNotDisable)
                NGUITools.SetActive(go, false);
            return;
        }
        if (playDirection == Direction.Reverse)
            forward = !forward;
        foreach (UITweener tw in mTweens)
        {
            if (tw.tweenGroup != tweenGroup)
                continue;
            mActive++;
            EventDelegate.Add(tw.onFinished, OnFinished, true);
            if (playDirection == Direction.Toggle)
                tw.Toggle();
            else
            {
                if (resetOnPlay || (resetIfDisabled && !tw.enabled))
                {
                    tw.Play(forward);
                    tw.ResetToBeginning();
                }
                tw.Play(forward);
            }
        }
    }

    /// <summary>
    /// Once the played tweens have all stopped, deactivates the target when they ended in the
    /// direction disableWhenFinished names.
    /// </summary>
    void Update()
    {
        if (disableWhenFinished == DisableCondition.DoNotDisable || mTweens == null)
            return;
        bool finished = true;
        bool properDirection = true;
        foreach (UITweener tw in mTweens)
        {
            if (tw == null || tw.tweenGroup != tweenGroup)
                continue;
            if (tw.enabled)
            {
                finished = false;
                break;
            }
            if ((int)tw.direction != (int)disableWhenFinished)
                properDirection = false;
        }
        if (!finished)
            return;
        if (properDirection)
            NGUITools.SetActive(tweenTarget == null ? gameObject : tweenTarget, false);
        mTweens = null;
    }

    void OnFinished()
    {
        if (--mActive == 0)
            EventDelegate.Execute(onFinished);
    }
}
