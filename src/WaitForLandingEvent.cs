/*
 * Fires landEvent once the player holding the parent HoldableObject is grounded, polling once per
 * frame in a coroutine that Go starts.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class WaitForLandingEvent : MonoBehaviour
{
    public UnityEvent landEvent;

    public void Go()
    {
        StartCoroutine(IGo());
    }
    IEnumerator IGo()
    {
        Player player = this.GetComponentInParent<HoldableObject>().m_player;
        // If there is no player, or it is destroyed, the loop ends and the event still fires.
        while (player && !player.standingData.isGrounded)
        {
            yield return null;
        }

        landEvent.Invoke();
    }
}
