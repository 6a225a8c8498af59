/*
 * Sets a sibling PhysicsScaler's target to the downed scale while the local player is down and to
 * the normal scale otherwise. Unlike the position variant, it does not check for death, so a dead
 * player who is still down keeps the downed scale.
 */
using UnityEngine;
using UnityEngine.Events;

public class PhysicsScaleWhenDowned : MonoBehaviour
{
    public float m_downedTarget = 1.2f;

    public float m_notDownedTarget = 1f;

    private PhysicsScaler m_scaler;

    private PlayerDeath m_playerDeath;

    private void Start()
    {
        m_scaler = GetComponent<PhysicsScaler>();
        if (Player.localPlayer)
        {
            m_playerDeath = Player.localPlayer.transform.root.GetComponent<PlayerDeath>();
        }

        m_scaler.targetScale = m_notDownedTarget;
    }

    private void Update()
    {
        if (!Player.localPlayer)
        {
            return;
        }

        if (m_playerDeath.isDown)
        {
            m_scaler.targetScale = m_downedTarget;
        }
        else
        {
            m_scaler.targetScale = m_notDownedTarget;
        }
    }
}
