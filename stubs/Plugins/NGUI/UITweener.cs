// Stand-in for the NGUI plugin: UITweener, the base of the tweens, which animate a value from 0 to 1 over duration seconds.
using System;
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public int tweenGroup;

    /// <summary>
    /// Run when a Once tween reaches either end; one-shot delegates are then removed.
    /// </summary>
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [NonSerialized] bool mStarted;
    [NonSerialized] float mStartTime;
    [NonSerialized] float mFactor;
    [NonSerialized] float mAmountPerDelta = 1f;

    /// <summary>
    /// The signed change of the factor per second: 1 / duration, negative while playing in reverse.
    /// </summary>
    public float amountPerDelta
    {
        get
        {
            float amount = duration > 0f ? 1f / duration : 1000f;
            return mAmountPerDelta < 0f ? -amount : amount;
        }
    }

    public Direction direction
    {
        get { return mAmountPerDelta < 0f ? Direction.Reverse : Direction.Forward; }
    }

    /// <summary>
    /// The factor advances with (unscaled, when ignoreTimeScale) time once the delay after the
    /// first play or reset has passed. A Once tween stops at either end, samples the end value and
    /// runs onFinished; Loop wraps around; PingPong turns back.
    /// </summary>
    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = time + delay;
        }
        if (time < mStartTime)
            return;
        mFactor += amountPerDelta * delta;
        if (style == Style.Loop)
        {
            if (mFactor > 1f)
                mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -Mathf.Abs(mAmountPerDelta);
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = Mathf.Abs(mAmountPerDelta);
            }
        }
        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
            Sample(mFactor, false);
    }

    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        if (method == Method.EaseIn)
            val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
        else if (method == Method.EaseOut)
            val = Mathf.Sin(0.5f * Mathf.PI * val);
        else if (method == Method.EaseInOut)
            val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
        OnUpdate(val, isFinished);
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>
    /// Enables the tween in the given direction from where its factor stands, and shows that
    /// point at once.
    /// </summary>
    public void Play(bool forward)
    {
        mAmountPerDelta = forward ? 1f : -1f;
        enabled = true;
        Sample(mFactor, false);
    }

    /// <summary>
    /// Plays towards the end it is furthest from: back when the factor is past the start.
    /// </summary>
    public void Toggle()
    {
        Play(!(mFactor > 0f));
    }

    /// <summary>
    /// Puts the tween back at the start of its current direction (the end, when reversed); the
    /// delay applies again.
    /// </summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mAmountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}
