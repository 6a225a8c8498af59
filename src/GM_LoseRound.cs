using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Scene-wide hook that fires the inspector-set event when a round is lost.
/// </summary>
public class GM_LoseRound : MonoBehaviour
{
    public UnityEvent unityEvent;

    public static GM_LoseRound instance;

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// The tag is not used.
    /// </summary>
    public void DoLoseRound(string eventTag)
    {
        unityEvent.Invoke();
    }
}
