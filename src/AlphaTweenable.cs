/*
 * Fades its object through iTween.ValueTo under the TweenName. The alpha goes to every sprite and
 * NGUI widget on the object and its children, inactive ones included; their colours are kept.
 * TweenAlpha starts from the alpha the object shows when the call is made, TweenAlphaFrom from the
 * given value once its delay has passed.
 */
using UnityEngine;

public class AlphaTweenable : Tweenable
{
    public void TweenAlpha(float alpha, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        TweenAlphaFrom(currentAlpha, alpha, time, delay, easeType);
    }

    public void TweenAlphaFrom(float from, float to, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        iTween.ValueTo(gameObject, iTween.Hash("name", TweenName, "from", from, "to", to, "time", time, "delay", delay, "easetype", easeType, "onupdate", "UpdateAlpha"));
    }

    public void UpdateAlpha(float alpha)
    {
        foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>(true))
        {
            Color color = sprite.color;
            color.a = alpha;
            sprite.color = color;
        }
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
        {
            Color color = widget.color;
            color.a = alpha;
            widget.color = color;
        }
    }

    /// <summary>
    /// The alpha of the first sprite, else of the first widget, else 1.
    /// </summary>
    float currentAlpha
    {
        get
        {
            SpriteRenderer sprite = GetComponentInChildren<SpriteRenderer>(true);
            if (sprite != null)
                return sprite.color.a;
            UIWidget widget = GetComponentInChildren<UIWidget>(true);
            if (widget != null)
                return widget.color.a;
            return 1f;
        }
    }
}
