/*
 * Extends the lookup singleton so its object survives scene loads; a subclass that overrides Awake
 * must call the base version, or the object is unloaded with its scene.
 */
using UnityEngine;


/// <summary>
/// Everything that is derived from this class will not be destroyed when a new level is loaded.
/// </summary>
/// <typeparam name="T">The class type that is derived from MonoSingleton</typeparam>
public abstract class PersistentMonoSingleton <T> : MonoSingleton<T> where T : MonoSingleton<T>
{

    #region Monobehaviour
    protected virtual void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
    #endregion Monobehaviour
}
