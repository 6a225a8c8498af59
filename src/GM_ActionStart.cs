using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Scene-wide hook that fires the inspector-set event when the round's play starts, after the
/// countdown.
/// </summary>
public class GM_ActionStart : MonoBehaviour
{
    public UnityEvent unityEvent;

    public static GM_ActionStart instance;

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void DoActionStart()
    {
        unityEvent.Invoke();
    }
}
