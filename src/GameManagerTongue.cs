/*
 * Waits 5.5 s in total, then takes the scene's Tongue singleton and starts its PopLetters
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public class GameManagerTongue : MonoBehaviour
{
    public FaceControl character;
    public Tongue tongue;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.3f);
        yield return new WaitForSeconds(5.2f);
        // Overwrites whatever was assigned to tongue in the inspector with the singleton.
        tongue = Tongue.instance;
        StartCoroutine(tongue.PopLetters());
    }
}
