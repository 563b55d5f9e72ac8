/*
 * Falls straight down at 7.5 units per second once TurnOn is received; 0.35 seconds after Start it
 * fades its display object over 0.25 seconds and is destroyed 0.05 seconds later, about 0.65
 * seconds in all.
 */
using UnityEngine;
using System.Collections;

public class ShowerDrop : MonoBehaviour
{
    public GameObject displayObject;

    private bool shouldDrop;
    private float speed = 7.5f;
    private float lifetime = 0.35f;
    private float fadeTime = 0.25f;

    void Start()
    {
        StartCoroutine(DestroyAtEndOfLifetime());
    }

    void Update()
    {
        if (shouldDrop)
        {
            Vector3 thePosition = transform.position;
            thePosition.y -= speed * Time.deltaTime;
            transform.position = thePosition;
        }
    }

    IEnumerator DestroyAtEndOfLifetime()
    {
        yield return new WaitForSeconds(lifetime);
        iTween.FadeTo(displayObject, iTween.Hash("alpha", 0.01f, "time", fadeTime));
        yield return new WaitForSeconds(fadeTime + 0.05f);
        Destroy(gameObject);
    }

    public void TurnOn()
    {
        shouldDrop = true;
    }
}
