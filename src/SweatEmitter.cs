/*
 * Emits sweat drops below this object at random intervals. Each drop is one of three prefabs,
 * falls as a child over 2.1 seconds while fading, and is destroyed by this emitter when its move
 * completes.
 */
using UnityEngine;
using System.Collections;

public class SweatEmitter : MonoBehaviour
{

    public GameObject sweatPrefab1;
    public GameObject sweatPrefab2;
    public GameObject sweatPrefab3;

    public bool shouldEmit;
    float timer;
    private float emissionMinRate = 0.1f;
    private float emissionMaxRate = 0.75f;

    // Use this for initialization
    void Start()
    {
        timer = emissionMinRate;
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;

        // The timer keeps running while emission is off, so the first drop can come up to 0.75
        // seconds after shouldEmit turns on.
        if (timer < 0)
        {
            timer = Random.Range(emissionMinRate, emissionMaxRate);

            if (shouldEmit)
            {
                StartCoroutine(EmitSweatDrop());
            }
        }
    }

    IEnumerator EmitSweatDrop()
    {
        // Integer Random.Range excludes the upper bound, giving 1, 2 or 3 with equal odds.
        int randomNumber = Random.Range(1, 4);
        GameObject theDrop;
        if(randomNumber == 1)
        {
            theDrop = Instantiate(sweatPrefab1);
        }
        else if (randomNumber == 2)
        {
            theDrop = Instantiate(sweatPrefab2);
        }
        else
        {
            theDrop = Instantiate(sweatPrefab3);
        }

        Vector3 startPosition = Vector3.zero;

        startPosition.x = Random.Range(-1.75f, 1.85f);

        theDrop.transform.parent = transform;
        theDrop.transform.localPosition = startPosition;

        Vector3 endPosition = startPosition;
        endPosition.y = Random.Range(-2.5f, -2f);

        iTween.MoveTo(theDrop, iTween.Hash("position", endPosition, "islocal", true, "time", 2.1f, "easetype", "linear", "oncomplete", "DestroySweatDrop", "oncompleteparams", theDrop, "oncompletetarget", gameObject));

        yield return new WaitForSeconds(0.5f);

        // Fading starts at 0.5 seconds and ends at 2.0, just before the move ends and the drop is
        // destroyed at 2.1.
        iTween.FadeTo(theDrop, iTween.Hash("alpha", 0.01f, "time", 1.5f));
    }

    void DestroySweatDrop(GameObject theDrop)
    {
        Destroy(theDrop);
    }


}
