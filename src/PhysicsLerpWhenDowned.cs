/*
 * Switches a sibling PhysicsLerpToLocalPosition's target between the downed and not-downed
 * positions from the local player's PlayerDeath, treating a dead player as not downed.
 */
using UnityEngine;
using UnityEngine.Events;

public class PhysicsLerpWhenDowned : MonoBehaviour
{
    public Vector3 m_downedTarget = Vector3.zero;

    public Vector3 m_notDownedTarget = Vector3.zero;

    private PhysicsLerpToLocalPosition m_lerper;

    private PlayerDeath m_playerDeath;

    private void Start()
    {
        m_lerper = GetComponent<PhysicsLerpToLocalPosition>();
        if (Player.localPlayer)
        {
            // m_playerDeath is found only if a local player exists at Start, while Update uses it
            // whenever a local player exists, so one must already exist at Start.
            m_playerDeath = Player.localPlayer.transform.root.GetComponent<PlayerDeath>();
        }

        m_lerper.targetPosition = m_notDownedTarget;
    }

    private void Update()
    {
        if (!Player.localPlayer)
        {
            return;
        }

        if (m_playerDeath.isDown && !m_playerDeath.dead)
        {
            m_lerper.targetPosition = m_downedTarget;
        }
        else
        {
            m_lerper.targetPosition = m_notDownedTarget;
        }
    }
}
