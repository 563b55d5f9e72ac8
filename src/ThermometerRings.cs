/*
 * While shouldGenerateRings is set, spawns a ring at this object's centre every 0.5 seconds. Each
 * ring grows linearly from nothing to double size over 1.5 seconds and is then destroyed by this
 * object, so about three rings are alive at once.
 */
using UnityEngine;

public class ThermometerRings : MonoBehaviour
{
    public GameObject ringPrefab;
    public bool shouldGenerateRings;

    float timer;
    private float emissionRate = 0.5f;

    void Start()
    {
        timer = emissionRate;
    }

    void Update()
    {
        timer -= Time.deltaTime;
      
        if(timer < 0)
        {
            timer = emissionRate;

            if(shouldGenerateRings)
            {
                EmitRing();
            }
        }
    }

    void EmitRing()
    {
        GameObject theRing = Instantiate(ringPrefab);

        theRing.transform.parent = transform;
        theRing.transform.localPosition = Vector3.zero;
        theRing.transform.localScale = Vector3.zero;
        Vector3 endScale = Vector3.one * 2.0f;

        iTween.ScaleTo(theRing, iTween.Hash("scale", endScale, "time", 1.5f, "easetype", "linear", "oncomplete", "DestroyRing", "oncompletetarget", gameObject, "oncompleteparams", theRing));
    }

    void DestroyRing(GameObject theRingObject)
    {
        Destroy(theRingObject);
    }
}
