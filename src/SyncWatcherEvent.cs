/*
 * Turns values announced by a ProjectileSyncWatcher on the same object into UnityEvent calls.
 * Start subscribes the int handler only when intEvents has entries, and the bool handler only when
 * at least one bool event is enabled. With callSelf off, both handlers ignore values while the
 * watcher has control.
 */
using Landfall.Network;
using System;
using UnityEngine;
using UnityEngine.Events;

public class SyncWatcherEvent : MonoBehaviour
{
    Player player;

    public EventWithTitle[] intEvents;

    [Space(20)]

    public bool callBoolOn;
    public UnityEvent boolOnEvent;
    public bool callBoolOff;
    public UnityEvent boolOffEvent;

    ProjectileSyncWatcher watcher;

    public bool callSelf = true;

    // Start is called before the first frame update
    void Start()
    {
        watcher = GetComponent<ProjectileSyncWatcher>();
        if(watcher == null)
        {
            Debug.LogError("No syncwatcher is on object: " + gameObject.name + " Is excpected!");
            // Without a watcher nothing is subscribed, so none of the events can fire.
            return;
        }

        if(intEvents != null && intEvents.Length > 0)
        {
            watcher.DoStuffWithIntAction += DoStuffWithInt;
        }

        if(callBoolOn || callBoolOff)
        {
            watcher.DoStuffWithBoolAction += DoStuffWithBool;
        }
    }

    public void DoStuffWithInt(int theInt)
    {
        if(!callSelf)
        {
            //if we have control exit this as we shouldn't call it
            if (watcher.m_HasControl)
            {
                
                return;
            }
        }

        

        // theInt is used directly as an index, so it must lie between 0 and intEvents.Length - 1;
        // e.g. 2 runs the third entry's event.
        intEvents[theInt].unityEvent.Invoke();
    }

    public void DoStuffWithBool(bool theBool)
    {
        if (!callSelf)
        {
            //if we have control exit this as we shouldn't call it
            if (watcher.m_HasControl)
            {
                return;
            }
        }

        // true runs boolOnEvent and false runs boolOffEvent, each only if its call flag is set.
        if (theBool)
        {
            if (callBoolOn)
                boolOnEvent.Invoke();
            return;
        }

        if (callBoolOff)
            boolOffEvent.Invoke();
    }
}

/// <summary>
/// Serializable lets Unity save and edit each intEvents entry, pairing a title with its event.
/// </summary>
[Serializable]
public class EventWithTitle
{
    public string title;
    public UnityEvent unityEvent;
}
