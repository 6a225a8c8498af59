/*
 * A scene singleton whose DoWinGame fires the UnityEvent set in the inspector; the tag argument is
 * not passed on.
 */
using UnityEngine;
using UnityEngine.Events;

public class GM_WinGame : MonoBehaviour
{
    public UnityEvent unityEvent;

    public static GM_WinGame instance;

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void DoWinGame(string eventTag)
    {
        unityEvent.Invoke();
    }
}
