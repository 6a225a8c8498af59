/*
 * Trigger volume that reacts to a locally controlled object entering or leaving. On either event
 * it requires a HasControl component on the collider's root with hasControl set, then tells the
 * Player2dSFX in the root's children that the player is in or out of a tall structure.
 */
using UnityEngine;

namespace Sonigon
{
    public class SonigonTallStructure : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Use to offset the player height sent to FMOD to exagerate or attenuate wind effect")]
        private float offsetToPlayerHeight;

        [Header("Other")]
        [SerializeField]
        [Tooltip("Should be a collider on self that is set to isTrigger = true")]
        private Collider trigger;

        [SerializeField]
        private bool drawDebug;
        [SerializeField]
        private Color debugColor = Color.cyan;
        [SerializeField]
        [Range(0, 1)]
        private float debugAlpha = 0.2f;


        private void OnTriggerEnter(Collider other)
        {
            HasControl controllable = other.transform.root.GetComponent<HasControl>();
            // Objects whose root has no HasControl, or has one with hasControl false, are ignored.
            if (controllable != null && controllable.hasControl)
            {
                Player2dSFX player2dSFX = other.transform.root.GetComponentInChildren<Player2dSFX>();
                player2dSFX.EnterTallStructure(true, offsetToPlayerHeight);
            }
        }


        private void OnTriggerExit(Collider other)
        {
            HasControl controllable = other.transform.root.GetComponent<HasControl>();
            if (controllable != null && controllable.hasControl)
            {
                Player2dSFX player2dSFX = other.transform.root.GetComponentInChildren<Player2dSFX>();
                player2dSFX.EnterTallStructure(false, 0f);
            }
        }
    }
}
