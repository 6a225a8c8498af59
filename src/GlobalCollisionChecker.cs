using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Central per-frame loop that calls ManagedUpdate on every registered CollisionChecker.
/// </summary>
public class GlobalCollisionChecker : MonoBehaviour
{
    private List<CollisionChecker> m_collisionCheckers = new List<CollisionChecker>();
    private static GlobalCollisionChecker m_instance;
    public static GlobalCollisionChecker Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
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

    void Update()
    {
        // Runs once per rendered frame, not per physics step, in the order the checkers were
        // registered.
        for (int i = 0; i < m_collisionCheckers.Count; i++)
        {
            m_collisionCheckers[i].ManagedUpdate();
        }
    }

    public void AddCollisionChecker(CollisionChecker handler)
    {
        m_collisionCheckers.Add(handler);
    }

    public void RemoveCollisionChecker(CollisionChecker handler)
    {
        m_collisionCheckers.Remove(handler);
    }
}
