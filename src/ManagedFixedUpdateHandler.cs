using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs ManagedFixedUpdate on every registered object each physics step.
/// </summary>
public class ManagedFixedUpdateHandler : MonoBehaviour
{
    private List<ManagedFixedUpdateObject> m_updateObjects = new List<ManagedFixedUpdateObject>();

    private static ManagedFixedUpdateHandler m_instance;
    public static ManagedFixedUpdateHandler Instance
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

    void FixedUpdate()
    {
        // Objects run in registration order; the list allows duplicates, so an object added twice
        // runs twice.
        for (int i = 0; i < m_updateObjects.Count; i++)
        {
            m_updateObjects[i].ManagedFixedUpdate();
        }
    }

    public void Add(ManagedFixedUpdateObject obj)
    {
        m_updateObjects.Add(obj);
    }

    public void Remove(ManagedFixedUpdateObject obj)
    {
        m_updateObjects.Remove(obj);
    }
}
