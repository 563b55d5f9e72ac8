/*
 * Pulses forever between minSize and maxSize after a random start delay, and fades out when the
 * shower reaches it. Fading lowers the shared sud count at once, which the shower watches to
 * decide when it is done.
 */
using UnityEngine;
using System.Collections;

public class Suds : MonoBehaviour
{
    public bool canBeDestroyedByShower;

    private bool hasBeenMarkedForDestruction = false;

    public float minSize = 1.0f;
    public float maxSize = 1.5f;
    public float maxStartDelay = 0.5f;
    public float scaleTime = 1.0f;

    void Start()
    {
    }

    void Update()
    {
        // While the water is on, suds whose x lies strictly within 0.5 of the shower's x are
        // cleared: with the shower at 2.0, those between 1.5 and 2.5. While it is off,
        // destroyAllSuds clears every clearable sud.
        if (canBeDestroyedByShower)
        {
            if (Shower.isTurnedOn)
            {
                float showerWidth = 0.5f;
                if (transform.position.x < Shower.currentPosition.x + showerWidth)
                {
                    if (transform.position.x > Shower.currentPosition.x - showerWidth)
                    {
                        // The flag keeps the shared count from being lowered twice for one sud.
                        if (!hasBeenMarkedForDestruction)
                        {
                            hasBeenMarkedForDestruction = true;
                            StartCoroutine(FadeOut());
                        }
                    }
                }
            }
            else
            {
                if (Shower.destroyAllSuds)
                {
                    if (!hasBeenMarkedForDestruction)
                    {   
                        hasBeenMarkedForDestruction = true;
                        StartCoroutine(FadeOut());
                    }
                }
            }
        }
    }

    IEnumerator FadeOut()
    {
        ShampooController.numberOfSuds -= 1;
        iTween.FadeTo(gameObject, iTween.Hash("alpha", 0.01f, "time", 1.0f));
        yield return new WaitForSeconds(1.1f);
        Destroy(gameObject);
    }

    void StartScaling()
    {
        StartCoroutine(StartScalingDelayed());
    }

    IEnumerator StartScalingDelayed()
    {
        // Random start delays keep neighbouring suds out of step; ScaleUp and ScaleDown then chain
        // each other through oncomplete.
        yield return new WaitForSeconds(Random.value * maxStartDelay);
        ScaleUp();
    }

    void ScaleUp()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(maxSize, maxSize, maxSize), "time", scaleTime, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "ScaleDown"));
    }

    void ScaleDown()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(minSize, minSize, minSize), "time", scaleTime, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "ScaleUp"));
    }
}
