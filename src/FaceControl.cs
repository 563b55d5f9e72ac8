/*
 * Shows one of a character's faces and points its eyes. SetFace activates the matching face object
 * and hides the others; unless instant is set, a newly shown face fades in. While enabled, the eyes
 * look at eyesTarget plus eyesTargetOffset every frame, with the pupils rising at most eyeBallHeight,
 * and rest at their centre without a target. disableEyeMovement leaves the eyes where they are.
 */
using UnityEngine;

public class FaceControl : MonoBehaviour
{
    public enum Face
    {
        Neutral,
        Sad,
        Smile,
        Worried
    }

    public GameObject neutralFace;
    public GameObject sadFace;
    public GameObject smileFace;
    public GameObject worriedFace;

    /// <summary>
    /// The eyes to steer; all Eyes under this object when left empty.
    /// </summary>
    public Eye[] eyes;

    public Transform eyesTarget;
    public Vector3 eyesTargetOffset;
    public float eyeBallHeight = 1f;
    public bool disableEyeMovement;

    const float FADE_TIME = 0.2f;

    void Start()
    {
        if (eyes == null || eyes.Length == 0)
            eyes = GetComponentsInChildren<Eye>(true);
    }

    public void SetFace(Face face, bool instant = false)
    {
        GameObject shown = FaceObject(face);
        foreach (Face other in new Face[] { Face.Neutral, Face.Sad, Face.Smile, Face.Worried })
        {
            GameObject faceObject = FaceObject(other);
            if (faceObject != null && faceObject != shown)
                faceObject.SetActive(false);
        }

        if (shown == null)
            return;
        bool wasShown = shown.activeSelf;
        shown.SetActive(true);
        if (!instant && !wasShown)
        {
            AlphaTweenable fade = shown.GetOrAddComponent<AlphaTweenable>();
            fade.UpdateAlpha(0f);
            fade.TweenAlpha(1f, FADE_TIME, 0f, iTween.EaseType.linear);
        }
    }

    void Update()
    {
        if (disableEyeMovement || eyes == null)
            return;

        foreach (Eye eye in eyes)
        {
            if (eye == null)
                continue;
            if (eyesTarget != null)
                eye.LookAt(eyesTarget.position + eyesTargetOffset, eyeBallHeight);
            else
                eye.MoveToCenter();
        }
    }

    GameObject FaceObject(Face face)
    {
        switch (face)
        {
            case Face.Sad:
                return sadFace;
            case Face.Smile:
                return smileFace;
            case Face.Worried:
                return worriedFace;
            default:
                return neutralFace;
        }
    }
}
