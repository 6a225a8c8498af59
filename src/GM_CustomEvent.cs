using UnityEngine;

/// <summary>
/// Scene-wide hook that fires every inspector-set event whose title matches the tag, such as
/// "EnterLobby" or "Plant".
/// </summary>
public class GM_CustomEvent : MonoBehaviour
{
    public EventWithTitle[] events;

    public static GM_CustomEvent instance;

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void DoCustomEventWithTag(string eventTag)
    {
        foreach (EventWithTitle e in events)
        {
            if (e.title == eventTag)
            {
                e.unityEvent.Invoke();
            }
        }
    }
}
