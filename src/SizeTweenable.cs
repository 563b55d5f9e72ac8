/*
 * Tweens the orthographic size of the camera on its object through iTween.ValueTo under the
 * TweenName, from the size the camera has when the call is made.
 */
using UnityEngine;

public class SizeTweenable : Tweenable
{
    public void TweenSize(float size, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        float from = GetComponent<Camera>().orthographicSize;
        iTween.ValueTo(gameObject, iTween.Hash("name", TweenName, "from", from, "to", size, "time", time, "delay", delay, "easetype", easeType, "onupdate", "UpdateSizeTween"));
    }

    void UpdateSizeTween(float size)
    {
        GetComponent<Camera>().orthographicSize = size;
    }
}
