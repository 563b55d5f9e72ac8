/*
 * Swings the object back and forth about one axis with iTween, each swing wider than the last.
 * Rotate(true) starts a coroutine that waits delay, tweens to the left extreme and plays a wobble
 * clip. When the tween ends, RotateAgainAfterDelay widens the amplitude, varies the pause and
 * invokes the swing to the other side, so the chain alternates until Rotate(false) stops it.
 * _currentAmplitude, chunkDelay and currentTargetDirection carry the state from one swing to the
 * next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RotateInChunks : MonoBehaviour
{
    public enum Axis
    {
        X,
        Y,
        Z
    }

    public List<AudioClip> sndWobbleLeft;

    public float delaySndWobbleLeft = 0f;
    public List<AudioClip> sndWobbleRight;
    public float delaySndWobbleRight = 0f;

    public bool scaleOnOneSide;
    private Vector3 origScale;

    public float amountScale = 0.15f;
    public float amountDarken = 0f;
    SpriteRenderer spriteRenderer;

    public bool startByLeft = false;
    public float targetAngle = 0;
    public float timeRand = 0;

    private float _currentAmplitude;
    public bool wobbleAtStart = false;

    public bool isLocal = true;
    public float delay = 0;

    public float time = 0.765f;
    public float amplitude = 20.0f;
    public float speedBack = 5.0f;
    public Axis axis = Axis.Z;
	public iTween.EaseType easeType = iTween.EaseType.easeInOutSine;
    bool isWobbling = false;

    float chunkDelay = 0.765f;

    string axisString
    {
        get
        {
            switch (axis)
            {
                case Axis.X:
                    return "x";
                case Axis.Y:
                    return "y";
                case Axis.Z:
                    return "z";
                default:
                    return "z";
            }
        }
    }

    Rentaza.Direction currentTargetDirection;
    /// <summary>
    /// Offset of the current euler angle from targetAngle; values above 180 drop by 360, so an
    /// euler z of 350 with targetAngle 0 gives -10.
    /// </summary>
    float angle
    {
        get
        {
            float theAngle;

            switch (axis)
            {
                case Axis.X:
                    theAngle = isLocal ? transform.localRotation.eulerAngles.x : transform.rotation.eulerAngles.x;
                    theAngle -= targetAngle;
                    break;
                case Axis.Y:
                    theAngle = isLocal ? transform.localRotation.eulerAngles.y : transform.rotation.eulerAngles.y;
                    theAngle -= targetAngle;
                    break;
                case Axis.Z:
                    theAngle = isLocal ? transform.localRotation.eulerAngles.z : transform.rotation.eulerAngles.z;
                    theAngle -= targetAngle;
                    break;
                default:
                    theAngle = isLocal ? transform.localRotation.eulerAngles.z : transform.rotation.eulerAngles.z;
                    theAngle -= targetAngle;
                    break;
            }

            if (theAngle > 180.0f){
                theAngle = theAngle - 360;
            }

            return theAngle;
        }
    }

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        _currentAmplitude = amplitude;

        // Varies each instance's swing duration once, by up to half of timeRand either way: time
        // 0.765 with timeRand 0.2 lands between 0.665 and 0.865.
        time += Random.Range(-timeRand / 2f, timeRand / 2f);
        origScale = transform.localScale;
    }

    void Start()
    { 
        if (wobbleAtStart)
        {
            Rotate(true);
        }
    }

    public void Rotate(bool enable, float paramChunkDelay = 0.765f)
    {
        chunkDelay = paramChunkDelay;
        if(enable)
        {
            RotateLeft();
        }
        else
        {
            // All three are cleared because a pending swing may be waiting in its coroutine,
            // running as a tween or queued as an Invoke.
            StopAllCoroutines();
            iTween.Stop(gameObject);
            CancelInvoke();
        }
    }

    void RotateLeft()
    {
        StartCoroutine(ActualRotate(true));
    }

    void RotateRight()
    {
        StartCoroutine(ActualRotate(false));
    }

    void RotateAgainAfterDelay()
    {
        // Each completed swing adds 20 degrees: with amplitude 20 and targetAngle 0 the swings
        // reach -20, then +40, then -60.
        _currentAmplitude += 20;   
        // The pause is multiplied by a factor from 0.85 to 1.25, so 0.765 becomes about 0.65 to
        // 0.96 seconds, and later pauses compound on it.
        chunkDelay = chunkDelay * (1.1f + Random.Range(-0.25f, 0.15f));   
        
        // Swings toward the side opposite the one just reached.
        Invoke(currentTargetDirection == Rentaza.Direction.right ? "RotateLeft" : "RotateRight", chunkDelay);
    }

    IEnumerator ActualRotate(bool left)
    {
        if (left)
        {
            currentTargetDirection = Rentaza.Direction.left;
        }
        else
        {
            currentTargetDirection = Rentaza.Direction.right;
        }

        yield return new WaitForSeconds(delay);        
        
        // The tween takes half of time, and its oncomplete message to this object re-enters
        // RotateAgainAfterDelay, which keeps the chain going.
        iTween.RotateTo(gameObject, iTween.Hash(axisString, (left ? -1 : 1) * _currentAmplitude + targetAngle, "time", time * 0.5f,
                "easetype", easeType, "oncomplete", "RotateAgainAfterDelay", "islocal", isLocal));


        // The clip waits its own per-side delay and does not follow the tween's progress.
        yield return new WaitForSeconds(left ? delaySndWobbleLeft : delaySndWobbleRight);
        AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source, left ? sndWobbleLeft : sndWobbleRight);
    }

    private void UpdateAmplitude(float value)
    {
        _currentAmplitude = value;
    }
}
