/*
 * StopTween stops this object's iTween tweens named by TweenName, which is the concrete class name
 * by default.
 */
using UnityEngine;

public abstract class Tweenable : MonoBehaviour
{
    protected virtual string TweenName
    {
        get
        {
            return GetType().Name;
        }
    }

    public void StopTween()
    {
        iTween.StopByName(this.gameObject, this.TweenName);
    }
}
