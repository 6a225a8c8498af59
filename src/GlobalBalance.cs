using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Central FixedUpdate loop for Balance components, stepping each one through ManagedFixedUpdate.
/// </summary>
public class GlobalBalance : MonoBehaviour
{
    private List<Balance> m_balances = new List<Balance>();
    private static GlobalBalance m_instance;
    public static GlobalBalance Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        Debug.Log("Awoke balance");
        // The last object to wake replaces the instance; OnDestroy only clears it if it is still
        // this object.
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
        // Runs in physics steps, in the order the Balance components were added.
        for (int i = 0; i < m_balances.Count; i++)
        {
            m_balances[i].ManagedFixedUpdate();
        }
    }

    public void Add(Balance handler)
    {
        m_balances.Add(handler);
    }

    public void Remove(Balance handler)
    {
        m_balances.Remove(handler);
    }
}
