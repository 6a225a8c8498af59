/*
 * Moves to the player's hip and invokes a UnityEvent at the moment a hit takes the parent player's
 * health from above threshold to below it.
 */
using UnityEngine;
using UnityEngine.Events;

public class ParentPlayerTakeDamageEvent : MonoBehaviour
{
    public float threshold = 30f;

    private Player player;

    public UnityEvent eventToCall;

    private void Start()
    {
        player = GetComponentInParent<Player>();
        // Subscribed here and removed in OnDestroy; both lines need a Player on a parent object.
        player.m_playerDeath.TakeDamageAction += TakeDamage;
    }

    private void OnDestroy()
    {
        player.m_playerDeath.TakeDamageAction -= TakeDamage;
    }

    private void TakeDamage(Vector3 dmg, Vector3 pos, bool donwDamage, Rigidbody hitRig)
    {
        // Only the crossing hit fires. With threshold 30 and health 40, a hit of magnitude 15
        // leaves 25 and fires; the next hit does not. Health landing exactly on 30 does not fire.
        if (player.m_playerDeath.health > threshold && player.m_playerDeath.health - dmg.magnitude < threshold)
        {
            base.transform.position = player.Hip.transform.position;
            eventToCall.Invoke();
        }
    }
}
