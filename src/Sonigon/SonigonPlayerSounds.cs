/*
 * Plays the player's footstep, jump and landing sounds through FMOD event emitters assigned in the
 * inspector. The step and land calls start the event and then set its parameters. Intensity comes
 * from the velocity, MaterialTag from the surface tag, and, for steps only, IsSprinting is set to
 * 0 or 1.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace Sonigon
{
    public class SonigonPlayerSounds : MonoBehaviour
    {
        [SerializeField]
        public StudioEventEmitter soundStep;
        [SerializeField]
        public StudioEventEmitter soundJump;
        [SerializeField]
        public StudioEventEmitter soundLand;
        [SerializeField]
        public StudioEventEmitter soundFalling;
        HasControl cachedHasControl;


        void Awake()
        {
            // Caches the HasControl on this object or a parent; the field is null when none
            // exists.
            cachedHasControl = GetComponentInParent<HasControl>();
        }


        public void PlayStep(int tagInt, float velocity, bool isSprinting)
        {
            this.soundStep.Play();
                this.soundStep.SetParameter("IsSprinting", (isSprinting ? 1f : 0f));

                // Steps scale velocity by 0.16, so 5 gives 0.8, while landings use 0.1, so 5 gives
                // 0.5.
                this.soundStep.SetParameter("Intensity", velocity * 0.16f);
                this.soundStep.SetParameter("MaterialTag", (float)tagInt);
        }

        public void PlayJump()
        {
            this.soundJump.Play();
        }

        public void PlayLand(int tagInt, float velocity)
        {

            this.soundLand.Play();
            this.soundLand.SetParameter("Intensity", velocity * 0.1f);
            this.soundLand.SetParameter("MaterialTag", (float)tagInt);
        }
    }

}
