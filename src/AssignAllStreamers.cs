using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps every listed Streamer pointed at the current player transform.
/// </summary>
public class AssignAllStreamers : MonoBehaviour
{
    public List<Streamer> m_streamers = new List<Streamer>();
    private Transform m_player;

    private static AssignAllStreamers m_instance;
    public static AssignAllStreamers Instance
    {
        get { return m_instance; }
    }
    void Awake()
    {
        // The first instance wins; later ones do not replace it.
        if (m_instance == null)
        {
            m_instance = this;
        }
    }

    void OnDestroy()
    {
        // Clears the static instance only if this object is the registered instance.
        if (m_instance == this)
        {
            m_instance = null;
        }
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetStreamerTransform(Transform t)
    {
        foreach (Streamer s in m_streamers)
        {
            Debug.LogError("Cannot set player hip to streamer");
            // Every streamer receives the transform here; null entries are not skipped.
            s.player = t;
        }
        m_player = t;
    }

    public void AssignToStreamer(Transform t)
    {
        foreach (Streamer s in m_streamers)
        {
            if (s == null)
            {
                Debug.LogError("Cannot assign player hip to streamer");
            }
            else
            {
                // Null entries are logged and skipped, unlike in SetStreamerTransform.
                s.player = t;
            }
        }
        m_player = t;
    }

    /// <summary>
    /// Requires a player transform to have been assigned first. It turns on torso physics and
    /// gravity once loading completes.
    /// </summary>
    public void DoneLoading()
    {
        m_player.root.GetComponentInChildren<Torso>(true).GetComponent<Rigidbody>().isKinematic = false;
        Gravity component = m_player.root.GetComponent<Gravity>();
        component.enabled = true;
    }
}
