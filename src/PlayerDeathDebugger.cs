/*
 * Holds a PlayerDeath reference; its per-frame Update is empty.
 */
using UnityEngine;

public class PlayerDeathDebugger : MonoBehaviour
{
    public PlayerDeath m_playerDeath;

    void Update()
    {
        
    }
}
