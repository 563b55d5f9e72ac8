/*
 * Rotates its object through iTween.RotateTo under the TweenName, so StopTween ends the turn.
 * Angles are absolute and iTween takes the shorter way round. TweenZRotation keeps x and y, and its
 * isLocal flag makes the angle relative to the parent instead of the world.
 */
using UnityEngine;

public class RotationTweenable : Tweenable
{
    public void TweenZRotation(float z, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo, bool isLocal = false)
    {
        iTween.RotateTo(gameObject, iTween.Hash("name", TweenName, "z", z, "time", time, "delay", delay, "easetype", easeType, "islocal", isLocal));
    }

    public void TweenRotation(Vector3 rotation, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        iTween.RotateTo(gameObject, iTween.Hash("name", TweenName, "rotation", rotation, "time", time, "delay", delay, "easetype", easeType));
    }
}
