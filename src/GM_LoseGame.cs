using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Scene-wide hook that fires the inspector-set event when the game is lost.
/// </summary>
public class GM_LoseGame : MonoBehaviour
{
    public UnityEvent unityEvent;

    public static GM_LoseGame instance;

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
    public void DoLoseGame(string eventTag)
    {
        unityEvent.Invoke();
    }
}
