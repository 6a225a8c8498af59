/*
 * A scene singleton whose DoRoundStart fires the UnityEvent set in the inspector; the tag argument
 * is not passed on.
 */
using UnityEngine;
using UnityEngine.Events;

public class GM_RoundStart : MonoBehaviour
{
    public UnityEvent unityEvent;

    public static GM_RoundStart instance;

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void DoRoundStart(string eventTag)
    {
        unityEvent.Invoke();
    }
}
