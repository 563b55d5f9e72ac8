/*
 * Moves its object through iTween.MoveTo under the TweenName, so StopTween ends the move. Positions
 * are world positions unless isLocal is set. The x, y and xy forms tween only those axes and keep
 * the others as they are when the tween starts.
 */
using UnityEngine;

public class PositionTweenable : Tweenable
{
    public void TweenPosition(Vector3 position, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo, bool isLocal = false)
    {
        iTween.MoveTo(gameObject, iTween.Hash("name", TweenName, "position", position, "time", time, "delay", delay, "easetype", easeType, "islocal", isLocal));
    }

    public void TweenPosition(Transform target, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        TweenPosition(target.position, time, delay, easeType);
    }

    public void TweenXYPosition(Vector3 position, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo, iTween.LoopType loopType = iTween.LoopType.none, bool isLocal = false)
    {
        iTween.MoveTo(gameObject, iTween.Hash("name", TweenName, "x", position.x, "y", position.y, "time", time, "delay", delay, "easetype", easeType, "looptype", loopType, "islocal", isLocal));
    }

    public void TweenXYPosition(Transform target, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        TweenXYPosition(target.position, time, delay, easeType);
    }

    public void TweenXPosition(Transform target, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        iTween.MoveTo(gameObject, iTween.Hash("name", TweenName, "x", target.position.x, "time", time, "delay", delay, "easetype", easeType));
    }

    public void TweenYPosition(Transform target, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
    {
        iTween.MoveTo(gameObject, iTween.Hash("name", TweenName, "y", target.position.y, "time", time, "delay", delay, "easetype", easeType));
    }
}
