/*
 * Base component whose audioSource property fetches or adds an AudioSource on first use and caches
 * it for later calls.
 */
using UnityEngine;

public class RentazaMonoBehaviour : MonoBehaviour
{
    AudioSource _audioSource;
    public AudioSource audioSource
    {
        get
        {
            if(_audioSource == null)
            {
                _audioSource = Utils.GetOrAddComponent<AudioSource>(this);
            }

            return _audioSource;
        }
    }
}
