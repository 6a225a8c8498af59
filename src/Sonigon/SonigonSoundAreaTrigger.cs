/*
 * Sound area volume that, when SonigonSoundAreaManager polls it, tests whether the local player's
 * torso is inside its collider. On entry and exit it passes its reverb and ambience tags to the
 * manager. It registers itself in Start and on later enables, and on disable it leaves the zone
 * and deregisters. It also stores the player between polls, so each entry and each exit is reported
 * once.
 */
using UnityEngine;

namespace Sonigon
{
    public class SonigonSoundAreaTrigger : MonoBehaviour
    {
        [Header("Reverb")]
        [SerializeField]
        private SoundTagReverbBase reverbTag;

        [Header("Ambience")]
        [SerializeField]
        private SoundTagAmbBase ambienceTag;

        [Header("Other")]
        [SerializeField]
        [Tooltip("Should be a collider on self that is set to isTrigger = true")]
        private Collider trigger;



        private float currentIntervalTime;
        private float updateInterval = 0.1f;

        //True if colliding Player
        private Player player;

        private bool started;

        private void Start()
        {
            // Replaces any inspector assignment with the first Collider on this GameObject.
            trigger = GetComponent<Collider>();
            // Needs SonigonSoundAreaManager.Instance to be set by this point, which the manager's
            // Awake does.
            SonigonSoundAreaManager.Instance.RegisterTrigger(this);
            started = true;
        }

        private void OnEnable()
        {
            // The first registration happens in Start; later enables register again here.
            if (started)
            {
                SonigonSoundAreaManager.Instance.RegisterTrigger(this);
            }
        }

        /// <summary>
        /// Accumulates deltaTime and resets to 0 rather than subtracting, so leftover time is
        /// dropped. With 0.1 s and 0.06 s frames it returns true on every second frame.
        /// </summary>
        private bool CheckIsFrameAtTimerInterval()
        {
            currentIntervalTime += Time.deltaTime;

            if (currentIntervalTime >= updateInterval)
            {
                currentIntervalTime = 0;

                return true;
            }
            else
            {
                return false;
            }
        }

        // The SonigonSoundAreaManager Instance will update many triggers with its default logic.
        public void UpdateTriggerState()
        {
            CheckTrigger();
        }

        private void CheckTrigger()
        {
            // Without a local player nothing changes; a trigger already holding the player keeps
            // it until a later poll.
            if (Player.localPlayer == null)
            {
                return;
            }

            Player foundPlayer = null;

            // Could check if is in trigger but doesnt have correct input type
            if (trigger && trigger.ClosestPoint(Player.localPlayer.Torso.transform.position) == Player.localPlayer.Torso.transform.position)
            {
                foundPlayer = Player.localPlayer;
            }

            // If we are intersecting (so receiving a closest point on the collider that is not at max range)

            // Entering zone
            if (foundPlayer)
            {
                // As we did not find it prior, we send an entry query (all player instances are added). Runs on enter.
                if (!player)
                {
                    // Only the first poll inside calls EnterZone; the stored player blocks
                    // repeats.
                    EnterZone(Player.localPlayer);
                }

                // exiting zone
            }
            else if (player)
            {
                // Exit is reported on the first poll that finds the torso outside after an entry.
                ExitZone(Player.localPlayer);
            }
        }

        /// <summary>
        /// Either tag may be unassigned; the manager ignores null tags.
        /// </summary>
        private void EnterZone(Player other)
        {
            player = other;

            SonigonSoundAreaManager sonigonSoundAreaManager = SonigonSoundAreaManager.Instance;

            sonigonSoundAreaManager.AddReverb(reverbTag);
            sonigonSoundAreaManager.AddAmbience(ambienceTag);
        }

        private void ExitZone(Player other)
        {
            SonigonSoundAreaManager sonigonSoundAreaManager = SonigonSoundAreaManager.Instance;

            sonigonSoundAreaManager.RemoveReverb(reverbTag);
            sonigonSoundAreaManager.RemoveAmbience(ambienceTag);

            // Cleared after removal so that the next poll inside counts as a new entry.
            player = null;
        }

        private void OnDisable()
        {
            if (player)
            {
                ExitZone(player);
            }
            SonigonSoundAreaManager.Instance.DeregisterTrigger(this);
        }
    }
}
