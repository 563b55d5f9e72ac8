/*
 * One eye of a FaceControl face: moves its pupil inside the eye toward a point, at most radius away
 * from where the pupil started, and back to that centre.
 */
using UnityEngine;

public class Eye : MonoBehaviour
{
    /// <summary>
    /// The moving part; the first child when left empty.
    /// </summary>
    public Transform pupil;
    public float radius = 0.1f;

    bool hasCenter;
    Vector3 center;

    /// <summary>
    /// The pupil leans toward the point in x and y; a point 1 unit or more away moves it the full
    /// radius, and the pupil rises at most maxHeight above its centre.
    /// </summary>
    public void LookAt(Vector3 point, float maxHeight)
    {
        if (!FindCenter())
            return;

        Vector3 dif = point - transform.position;
        dif.z = 0f;
        Vector3 offset = dif.normalized * Mathf.Min(dif.magnitude, 1f) * radius;
        if (offset.y > maxHeight)
            offset.y = maxHeight;
        pupil.localPosition = center + offset;
    }

    public void MoveToCenter()
    {
        if (FindCenter())
            pupil.localPosition = center;
    }

    bool FindCenter()
    {
        if (pupil == null && transform.childCount > 0)
            pupil = transform.GetChild(0);
        if (pupil == null)
            return false;
        if (!hasCenter)
        {
            center = pupil.localPosition;
            hasCenter = true;
        }
        return true;
    }
}
