/*
 * Scales its object through iTween under the TweenName, so StopTween ends the scaling. A single
 * value scales all three axes alike; the x and y forms keep the other axes. TweenScaleFrom jumps to
 * the start value when the tween begins, after its delay.
 */
using UnityEngine;

public class ScaleTweenable : Tweenable
{
    public void TweenScale(float scale, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        iTween.ScaleTo(gameObject, iTween.Hash("name", TweenName, "scale", Vector3.one * scale, "time", time, "delay", delay, "easetype", easeType));
    }

    public void TweenXScale(float x, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        iTween.ScaleTo(gameObject, iTween.Hash("name", TweenName, "x", x, "time", time, "delay", delay, "easetype", easeType));
    }

    public void TweenYScale(float y, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        iTween.ScaleTo(gameObject, iTween.Hash("name", TweenName, "y", y, "time", time, "delay", delay, "easetype", easeType));
    }

    public void TweenScaleFrom(float from, float to, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        iTween.ValueTo(gameObject, iTween.Hash("name", TweenName, "from", from, "to", to, "time", time, "delay", delay, "easetype", easeType, "onupdate", "UpdateScaleTween"));
    }

    void UpdateScaleTween(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }
}
