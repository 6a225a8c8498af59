/*
 * Base class giving each derived type T one persistent instance: the first Awake claims or finds
 * it and keeps it across scene loads, and any later copy destroys its own GameObject.
 */
using UnityEngine;

/// <summary>
/// Inherit from this base class to create a singleton.
/// e.g. public class MyClassName : Singleton<MyClassName> {}
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour 
{
    private static object _lock = new object();

    // Our instance to allow this class to be globally accessible.
    private static T _instance;

    // Our instance to allow this class to be globally accessible.
    public static T Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Make us the singleton, if one doesn't already exist.
    /// </summary>
    protected virtual void Awake()
    {
        if (!Instance)
            _instance = (T) FindObjectOfType(typeof (T));
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            // Applies to the component's GameObject, which Unity keeps across loads only if it is
            // a root object.
            DontDestroyOnLoad(this);
        }
    }
}
