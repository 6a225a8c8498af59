using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs ManagedUpdate on every registered object once per frame.
/// </summary>
public class ManagedUpdateHandler : MonoBehaviour
{
    private List<ManagedUpdateObject> m_updateObjects = new List<ManagedUpdateObject>();

    private static ManagedUpdateHandler m_instance;
    public static ManagedUpdateHandler Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        // The instance is set in Awake, so it is ready before any registrant's Start runs.
        m_instance = this;
    }

    void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    void Update()
    {
        // Objects run in registration order; registering the same object twice makes it run twice.
        for (int i = 0; i < m_updateObjects.Count; i++)
        {
            m_updateObjects[i].ManagedUpdate();
        }
    }

    public void Add(ManagedUpdateObject obj)
    {
        m_updateObjects.Add(obj);
    }

    public void Remove(ManagedUpdateObject obj)
    {
        m_updateObjects.Remove(obj);
    }
}
