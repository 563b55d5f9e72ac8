/*
 * Destroys its own game object a set number of seconds after Start.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour
{

    public float time = 1.5f;

    void Start()
    {
        Invoke("Destruct", time);
    }

    void Destruct()
    {
        Destroy(gameObject);
    }
}
