// Stand-in for the NGUI plugin: TweenAlpha, which fades its object's widget or panel (else sprite) from `from` to `to`.
using UnityEngine;

/// <summary>
/// Uses this object's UIRect, else its SpriteRenderer, else a child's UIRect (inactive too); with
/// none, value reads 1 and ignores writes.
/// </summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get
        {
            UIRect rect = GetComponent<UIRect>();
            if (rect != null)
                return rect.alpha;
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if (sprite != null)
                return sprite.color.a;
            rect = GetComponentInChildren<UIRect>(true);
            return rect != null ? rect.alpha : 1f;
        }
        set
        {
            UIRect rect = GetComponent<UIRect>();
            SpriteRenderer sprite = rect == null ? GetComponent<SpriteRenderer>() : null;
            if (rect == null && sprite == null)
                rect = GetComponentInChildren<UIRect>(true);
            if (rect != null)
                rect.alpha = value;
            else if (sprite != null)
            {
                Color color = sprite.color;
                color.a = value;
                sprite.color = color;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }
}
