/*
 * Moves a pupil inside its eye toward either a target object or a fixed offset from the eye. It
 * also makes the eye blink at random intervals by showing a blink object for a tenth of a second.
 * Update drives both every frame: looking runs only while isActive, and blinking runs whenever
 * useBlinking is set. A parent eye starts the blink coroutine of its childEye, so both eyes close
 * together.
 */
using UnityEngine;
using System.Collections;

public class EyeMovement : MonoBehaviour
{
    public Transform    pupil;
    public GameObject   lookTarget;
    public Vector3      lookPosition;
    public float        radius;

    public LookMode     lookMode;

    public bool         useMaxHeight;
    public float        maxHeight;

    public bool         isActive;
    public Blinking     blinking;

    /// <summary>
    /// Captured in Start and applied again by Look, so the pupil keeps its original depth while it
    /// moves in x and y.
    /// </summary>
    float               startPupilZLocalPosition;

    [System.Serializable]
    public class Blinking
    {
        public bool         useBlinking;
        public float        blinkMinInterval;
        public float        blinkMaxInterval;
        public GameObject   blinkObject;
        public bool         isParentBlink;
        public EyeMovement  childEye;

        [System.NonSerialized]
        public float        timer;
    }

    public enum LookMode
    {
        LookAtTarget,
        LookAtPosition
    }

    void Start()
    {
        startPupilZLocalPosition = pupil.localPosition.z;
    }

    void Update()
    {
        if (isActive)
        {
            Look();
        }

        // Blinking
        if (blinking.useBlinking)
        {
            blinking.timer -= Time.deltaTime;

            if (blinking.timer < 0)
            {
                float interval      = blinking.blinkMaxInterval - blinking.blinkMinInterval;

                // Picks the next wait evenly between the two bounds. For example, a minimum of 2,
                // a maximum of 5 and a Random.value of 0.4 give 3.2 seconds.
                blinking.timer      = blinking.blinkMinInterval + interval * Random.value;

                StartCoroutine(Blink());

                if (blinking.isParentBlink)
                {
                    // The child's blink coroutine runs on this object, so the child blinks in step
                    // with this eye.
                    StartCoroutine(blinking.childEye.Blink());
                }
            }            
        }
    }

    public IEnumerator Blink()
    {
        blinking.blinkObject.SetActive(true);

        yield return new WaitForSeconds(.1f);

        blinking.blinkObject.SetActive(false);
    }

    void Look()
    {
        Vector3 targetPosition  = transform.position + lookPosition;

        if (lookMode == LookMode.LookAtTarget)
        {
            if(lookTarget == null)
            {
                return;
            }

            targetPosition = lookTarget.gameObject.GetComponent<Transform>().position;
        }
        
        // Focus
        Vector3 dif         = targetPosition - transform.position;
        // Depth is ignored, so only the on-screen offset steers the pupil.
        dif.z               = 0;
        float dis           = dif.magnitude;
        float maxDis        = 1;

        if (dis > maxDis)
        {
            dis             = maxDis;
        }

        // Distance is capped at 1. With a radius of 0.2, a target 0.5 units away moves the pupil
        // 0.1 units toward it, and any farther target moves it the full radius.
        float focus         = dis / maxDis;    // 1 means look at, 0 means straight ahead
        Vector3 pupilOffset = dif.normalized * focus * radius;
        pupilOffset.z = startPupilZLocalPosition;

        // Upper limit
        if(useMaxHeight && pupilOffset.y > maxHeight)
        {
            pupilOffset.y = maxHeight;
        }

        pupil.localPosition = pupilOffset;
    }

    public void MoveToCenter()
    {        
        pupil.localPosition = new Vector3(0, 0, startPupilZLocalPosition);
    }
}
