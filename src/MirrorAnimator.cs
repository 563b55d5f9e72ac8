/*
 * Shows one of several frame objects depending on how far the object has moved left from maxTarget
 * toward minTarget. Frames switch only when the chosen index changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class MirrorAnimator : MonoBehaviour
{
    public Transform minTarget;
    public Transform maxTarget;
    public List<GameObject> frames;

    private int currentFrame;
    private int lastFrame;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        lastFrame = currentFrame;

        float distance;
        float totalDistance;
        float distanceSpacing;

        if(transform.position.x > maxTarget.position.x)
        {
            // Right of the range, index -1 matches no frame, so SetFrame hides them all.
            currentFrame = -1;
        }
        else if(transform.position.x < minTarget.position.x)
        {
            // Left of the range selects index 7, and SetFrame turns on a frame only if the list
            // has that index.
            currentFrame = 7;
        }
        else
        {
            distance = maxTarget.position.x - transform.position.x;
            totalDistance = maxTarget.position.x - minTarget.position.x;
            distanceSpacing = totalDistance / frames.Count;
            Debug.Log(distanceSpacing);

            // Splits the range into equal bands counted from the right. Example: maxTarget at x 4,
            // minTarget at 0 and 8 frames give 0.5 per band. At x 2.7 the distance 1.3 goes
            // negative on the third subtraction, so frame 2 shows.
            for (int i = 0; i < frames.Count; i++)
            {
                distance -= distanceSpacing;
                if (distance < 0)
                {
                    currentFrame = i;
                    break;
                }
            }
        }

        if(currentFrame != lastFrame)
        {
            SetFrame(currentFrame);
        }
	}

    private void SetFrame(int theFrameNumber)
    {
        for (int i = 0; i < frames.Count; i++)
        {
            if(i == theFrameNumber)
            {
                frames[i].SetActive(true);
            }
            else
            {
                frames[i].SetActive(false);
            }
        }
    }
}
