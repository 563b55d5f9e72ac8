/*
 * Tweens the volume of the AudioSource on its object through iTween.ValueTo under the TweenName,
 * from the volume it has when the call is made.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class VolumeTweenable : Tweenable
{
    public void Tween(float volume, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        float from = GetComponent<AudioSource>().volume;
        iTween.ValueTo(gameObject, iTween.Hash("name", TweenName, "from", from, "to", volume, "time", time, "delay", delay, "easetype", easeType, "onupdate", "UpdateVolumeTween"));
    }

    void UpdateVolumeTween(float volume)
    {
        GetComponent<AudioSource>().volume = volume;
    }
}
