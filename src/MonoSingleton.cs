/*
 * Gives each MonoBehaviour subclass a static instance property that finds the first scene object
 * of that type on demand and caches it. Nothing is created, so the property returns null when no
 * such object exists. OnDestroy clears the cache only when the destroyed object is the cached one,
 * letting a later lookup find a replacement.
 */
using UnityEngine;

/// <summary>
/// Singleton Pattern for classes that need to derive from MonoBehaviour
/// </summary>
/// <typeparam name="T">The class type that is derived from MonoSingleton</typeparam>
public abstract class MonoSingleton <T> : RentazaMonoBehaviour where T : MonoSingleton<T> 
{
    #region Protected Variables

    protected static T _instance;

    #endregion
    #region Public Variables
    public static T instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
            }

            return _instance;
        }
    }
    #endregion

    #region Protected Functions
    /// <summary>
    /// When Derriving from a class the overridden methods should alwyas call the base method first to ensure
    /// all the behaviours that need to be setup for the singleton are met
    /// </summary>
    protected virtual void OnDestroy()
    {
        if(_instance == this)
        {
            _instance = null;
        }
    }

    #endregion Protected Functions

}       
