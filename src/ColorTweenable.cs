/*
 * Tints its object's sprites, children included, through iTween.ValueTo under the TweenName, from
 * the colour the first sprite has when the call is made.
 */
using UnityEngine;

public class ColorTweenable : Tweenable
{
    public void TweenColor(Color color, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        SpriteRenderer sprite = GetComponentInChildren<SpriteRenderer>(true);
        Color from = sprite != null ? sprite.color : Color.white;
        iTween.ValueTo(gameObject, iTween.Hash("name", TweenName, "from", from, "to", color, "time", time, "delay", delay, "easetype", easeType, "onupdate", "UpdateColorTween"));
    }

    void UpdateColorTween(Color color)
    {
        foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>(true))
        {
            sprite.color = color;
        }
    }
}
