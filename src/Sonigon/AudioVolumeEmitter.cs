/*
 * Plays one FMOD event attached to this GameObject's transform so the sound follows it. The sound
 * is stopped with a fade on request or when the object is destroyed. PlaySound creates, positions,
 * attaches, starts and releases a new instance, and keeps the handle for StopSound.
 */
using FMODUnity;
using UnityEngine;

namespace Sonigon
{
    // This class makes the emitter play and update its position inside the box in world space.
    public class AudioVolumeEmitter : MonoBehaviour
    {
        public Transform cachedTransform;

        [SerializeField]
        private bool drawDebug;
        [SerializeField]
        private Color debugSphereColor = new Color(0.1f, 0.1f, 1, 0.75f);

        [Header("Used by the water system")]
        [EventRef]
        public string emitterEvent;
        private FMOD.Studio.EventInstance emitterInstance;

        private void Awake()
        {
            cachedTransform = transform;
        }

        private void OnDestroy()
        {
            // Make sure to stop the sound before we delete it.
            StopSound();
        }

        public void PlaySound()
        {
            // A null or empty path plays nothing and keeps any earlier handle.
            if (emitterEvent != null && emitterEvent != "")
            {
                // Each call creates a new instance and replaces the stored handle, so StopSound
                // reaches only the newest one.
                emitterInstance = RuntimeManager.CreateInstance(emitterEvent);

                emitterInstance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject.transform));
                RuntimeManager.AttachInstanceToGameObject(emitterInstance, gameObject.transform);

                emitterInstance.start();
                // release lets FMOD free the instance once it stops; until then the handle can
                // still be stopped.
                emitterInstance.release();
            }
        }


        public void StopSound()
        {
            // isValid is false before any PlaySound and after FMOD frees a released instance, so
            // no stop is sent then.
            if (emitterInstance.isValid())
            {
                emitterInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }
    }
}
