/*
 * A scene singleton whose DoWinRound fires the UnityEvent set in the inspector; the tag argument
 * is not passed on.
 */
using UnityEngine;
using UnityEngine.Events;

public class GM_WinRound : MonoBehaviour
{
    public UnityEvent unityEvent;

    public static GM_WinRound instance;

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void DoWinRound(string eventTag)
    {
        unityEvent.Invoke();
    }
}
