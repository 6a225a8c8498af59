/*
 * Lazily created singleton base that reports none once the application starts quitting. Instance
 * first looks for an existing object of type T. If none exists, it creates a named GameObject
 * carrying T. Static fields are separate for each T, so each subclass has its own instance and
 * quitting flag.
 */
using UnityEngine;

public class GlobalInstance<T> : MonoBehaviour where T : MonoBehaviour
{
    private static object _lock = new object();

    private static bool applicationIsQuitting = false;

    private static T _instance;

    public static bool HasInstance
    {
        get
        {
            if (applicationIsQuitting)
            {
                return false;
            }
            return _instance != null;
        }
    }

    public static T Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // When more than one T exists, the first one found is kept without any cleanup
                    // of the others.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();
                    }
                }

                return _instance;
            }
        }
    }

    public virtual void OnDestroy()
    {
        // Destroying any T, even a duplicate, clears the cached instance, so the next Instance
        // call searches again.
        _instance = null;
    }

    private void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
