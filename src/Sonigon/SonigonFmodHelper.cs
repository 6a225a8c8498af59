/*
 * Wrappers over FMOD Studio calls that read and set event parameters, playback state, timeline
 * position and 3D attenuation. Most operations have one overload for a StudioEventEmitter and one
 * for a raw EventInstance. The emitter overloads forward either to the instance overloads or to
 * the emitter's EventDescription. Each call looks the parameter up by name. The FMOD.RESULT
 * returned by every call is discarded, so a caller cannot tell a failed lookup from a real value.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace Sonigon
{
    public static class SonigonFmodHelper
    {
        public static float GetParameterValue(StudioEventEmitter eventEmitter, string parameterName)
        {
            return GetParameterValue(eventEmitter.EventInstance, parameterName);
        }

        public static float GetParameterValue(EventInstance eventInstance, string parameterName)
        {
            // This overload asks only for the value the game last set, not for the final value
            // after automation and modulation.
            eventInstance.getParameterByName(parameterName, out float readValue);
            return readValue;
        }


        public static Vector2 GetParameterRange(StudioEventEmitter eventEmitter, string parameterName)
        {
            // Reads the emitter's EventDescription, so the range comes from the event definition
            // and needs no playing instance.
            eventEmitter.EventDescription.getParameterDescriptionByName(parameterName, out PARAMETER_DESCRIPTION paramDes);

            return new Vector2 { x = paramDes.minimum, y = paramDes.maximum };
        }

        public static PARAMETER_DESCRIPTION GetParameterDescriptionByName(StudioEventEmitter eventEmitter, string parameterName)
        {
            eventEmitter.EventDescription.getParameterDescriptionByName(parameterName, out PARAMETER_DESCRIPTION paramDes);

            return paramDes;
        }

        public static PARAMETER_DESCRIPTION GetParameterDescriptionByName(EventInstance eventInstance, string parameterName)
        {
            // The instance's description is fetched first because parameter descriptions live on
            // the EventDescription, not on the instance.
            eventInstance.getDescription(out EventDescription eventDescription);

            eventDescription.getParameterDescriptionByName(parameterName, out PARAMETER_DESCRIPTION paramDes);

            return paramDes;
        }

        public static PARAMETER_ID GetParameterIDByName(StudioEventEmitter eventEmitter, string parameterName)
        {
            eventEmitter.EventDescription.getParameterDescriptionByName(parameterName, out PARAMETER_DESCRIPTION paramDes);

            return paramDes.id;
        }

        public static PARAMETER_ID GetParameterIDByName(EventInstance eventInstance, string parameterName)
        {
            eventInstance.getDescription(out EventDescription eventDescription);

            eventDescription.getParameterDescriptionByName(parameterName, out PARAMETER_DESCRIPTION paramDes);

            return paramDes.id;
        }


        public static bool IsEventInstancePlaying(EventInstance eventInstance)
        {
            eventInstance.getPlaybackState(out PLAYBACK_STATE playbackState);

            // Any state other than STOPPED counts as playing, including STARTING and STOPPING, so
            // an event that is fading out after stop still returns true.
            return playbackState != PLAYBACK_STATE.STOPPED;
        }

        public static void StopEventInstance(EventInstance eventInstance, bool allowFadeout = true)
        {
            eventInstance.stop(allowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
        }

        public static void SetRandomTimelinePosition(StudioEventEmitter eventEmitter)
        {
            SetRandomTimelinePosition(eventEmitter.EventInstance);
        }

        // Sets a new timeline position, from zero to the total event length.
        public static void SetRandomTimelinePosition(EventInstance eventInstance)
        {
            eventInstance.getDescription(out EventDescription eventDescription);

            eventDescription.getLength(out int length);

            // getLength gives milliseconds, and the integer Random.Range excludes its upper bound.
            // For a 5000 ms event the position is 0 to 4999, and a length of 0 gives 0.
            int randomTimelinePos = Random.Range(0, length);

            _ = eventInstance.setTimelinePosition(randomTimelinePos);
        }

        public static void Set3DAttenuationSettings(StudioEventEmitter eventEmitter, float minDistance, float maxDistance)
        {
            // I dont think we are allowed to produce gain or anything funky like that, so we make sure its clamped corretly.
            minDistance = Mathf.Clamp(minDistance, 0, maxDistance);
            // Together with the clamp above, this keeps 0 <= min <= max for a non-negative max.
            // Min 30 and max 10 clamp to 10 and 10; min -3 and max 10 become 0 and 10.
            maxDistance = Mathf.Max(minDistance, maxDistance);

            // Without this flag the emitter keeps the distances authored in the event and ignores
            // the two overrides below.
            eventEmitter.OverrideAttenuation = true;
            eventEmitter.OverrideMinDistance = minDistance;
            eventEmitter.OverrideMaxDistance = maxDistance;
        }

        public static void Set3DAttenuationSettings(EventInstance eventInstance, float minDistance, float maxDistance)
        {
            minDistance = Mathf.Clamp(minDistance, 0, maxDistance);
            maxDistance = Mathf.Max(minDistance, maxDistance);

            // On a raw instance the distances are set as event properties and apply to this
            // instance only.
            eventInstance.setProperty(EVENT_PROPERTY.MINIMUM_DISTANCE, minDistance);
            eventInstance.setProperty(EVENT_PROPERTY.MAXIMUM_DISTANCE, maxDistance);
        }
    }
}
