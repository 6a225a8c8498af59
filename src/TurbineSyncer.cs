/*
 * Keeps a rotation and speed factor for each turbine in a list, looked up by position with Vector3
 * ==, which in Unity matches positions within a tiny tolerance. InitTurbineState appends without
 * checking for duplicates, so every lookup uses the first match.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurbineSyncer : MonoBehaviour
{
    private List<TurbineState> m_turbineStates = new List<TurbineState>();

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void InitTurbineState(Vector3 position, Quaternion rotation, float speedFactor)
    {
        m_turbineStates.Add(new TurbineState { Position = position, Rotation = rotation, SpeedFactor = speedFactor });
    }

    public void SetTurbineState(Vector3 position, Quaternion rotation)
    {
        for (int i = 0; i < m_turbineStates.Count; i++)
        {
            TurbineState state = m_turbineStates[i];
            if (state.Position == position)
            {
                state.Rotation = rotation;
                // Writing the element back stores the new rotation whether TurbineState is a
                // struct or a class.
                m_turbineStates[i] = state;
                return;
            }
        }
    }

    public Quaternion GetTurbineRotation(Vector3 position)
    {
        for (int i = 0; i < m_turbineStates.Count; i++)
        {
            TurbineState state = m_turbineStates[i];
            if (state.Position == position)
            {
                return state.Rotation;
            }
        }
        // On a miss this returns the all-zero quaternion, not the identity; HasTurbineRotation can
        // tell a miss apart.
        return new Quaternion();
    }

    public float GetTurbineSpeedFactor(Vector3 position)
    {
        for (int i = 0; i < m_turbineStates.Count; i++)
        {
            TurbineState state = m_turbineStates[i];
            if (state.Position == position)
            {
                return state.SpeedFactor;
            }
        }
        // -1 marks a missing turbine.
        return -1f;
    }

    public bool HasTurbineRotation(Vector3 position)
    {
        for (int i = 0; i < m_turbineStates.Count; i++)
        {
            TurbineState state = m_turbineStates[i];
            if (state.Position == position)
            {
                return true;
            }
        }
        return false;
    }
}
