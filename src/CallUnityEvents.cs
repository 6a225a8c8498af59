/*
 * Exposes a set of titled UnityEvents that can be fired by array index, for example from animation
 * events or other components.
 */
using UnityEngine;
using UnityEngine.Events;
public class CallUnityEvents : MonoBehaviour
{
    public CallUnityEventsInstance[] eventsToCall;



    /// <summary>
    /// The id indexes eventsToCall directly, so a value outside the array throws.
    /// </summary>
    public void DoCallEvents(int id)
    {
        eventsToCall[id].Go();
    }

}


[System.Serializable]
public class CallUnityEventsInstance
{
    public string title;
    public UnityEvent eventToCall;
    public void Go()
    {
        eventToCall.Invoke();
    }

}
