// Stand-in for the Cartoon FX plugin: CFX_AutoStopLoopedEffect and CFX_AutoDestructShuriken.
using System.Collections;
using UnityEngine;

/// <summary>
/// Stops this object's looping particle system effectDuration seconds after it is enabled.
/// </summary>
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
    public float effectDuration = 2.5f;
    private float remaining;

    void OnEnable()
    {
        remaining = effectDuration;
    }

    void Update()
    {
        if (remaining <= 0f)
            return;
        remaining -= Time.deltaTime;
        if (remaining <= 0f)
        {
            ParticleSystem ps = GetComponent<ParticleSystem>();
            if (ps != null)
                ps.Stop(true);
        }
    }
}

/// <summary>
/// Destroys this object once its particle system (with its children) is no longer alive, checking
/// every half second.
/// </summary>
public class CFX_AutoDestructShuriken : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine(CheckIfAlive());
    }

    IEnumerator CheckIfAlive()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (ps == null || !ps.IsAlive(true))
            {
                Destroy(gameObject);
                yield break;
            }
        }
    }
}
