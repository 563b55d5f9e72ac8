/*
 * Provides a persistent singleton that is created from a prefab rather than found in the scene. On
 * first access, instance loads the Resources asset named after the class and instantiates it, and
 * the clone's Awake marks it to survive scene loads. OnDestroy clears the cache, so the next
 * access instantiates a fresh copy.
 */
using UnityEngine;


/// <summary>
/// This is a persistent singleton which loads a matching prefab by the same name in the resourses folder.
/// On instantiation of the gameobject a gameobject of the same named prefab is instantiated if
/// an instance isn't already setup. 
/// </summary>
/// <typeparam name="T">The class type that is derived from PrefabMonoSingleton</typeparam>
public abstract class ResourcePrefabMonoSingleton <T> : RentazaMonoBehaviour where T : ResourcePrefabMonoSingleton<T>{

   
    #region Protected Variables
    
    protected static T _instance;
        
    #endregion



    #region Public Variables
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                // The type's simple name is the Resources path, so a class named AudioManager
                // needs a prefab at Resources/AudioManager holding that component.
                string name = typeof(T).Name;

                // Instantiate runs the clone's Awake before returning, so persistence is already
                // set when _instance is assigned.
                T prefab = Resources.Load<T>(name);
                if(prefab != null)
                {
                    _instance = Instantiate(prefab);
                }

                if(_instance == null)
                {
                    Debug.LogWarning ("The prefab for ResourceSingleton: " + name + " was not found in Resources.");
                }

            }

            
            return _instance;
        }
    }
    #endregion Public Variables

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
    #region Protected Functions
    /// <summary>
    /// When Derriving from a class the overridden methods should alwyas call the base method first to ensure
    /// all the behaviours that need to be setup for the singleton are met. This line of code is currently what makes this intantiable singleton
    /// persist between levels.
    /// </summary>
    protected virtual void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }


    #endregion Protected Functions

    
    
}
