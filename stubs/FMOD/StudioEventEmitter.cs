// Stand-in for FMOD for Unity (FMODUnity): StudioEventEmitter, the component that plays the event
// named by its Event path at its GameObject. Play makes (once) an instance attached to the object,
// applies the attenuation override and starts it; Stop stops and releases it; SetParameter sets a
// parameter on the playing instance. Nothing is heard (see FMOD.Studio.EventInstance). An emitter
// stops its instance when it is destroyed.
using System;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public class StudioEventEmitter : MonoBehaviour
    {
        [EventRef]
        public string Event = "";
        public bool AllowFadeout = true;
        public bool OverrideAttenuation = false;
        public float OverrideMinDistance = -1f;
        public float OverrideMaxDistance = -1f;

        [NonSerialized]
        private EventInstance m_instance;

        public EventInstance EventInstance
        {
            get { return m_instance; }
        }

        public EventDescription EventDescription
        {
            get { return string.IsNullOrEmpty(Event) ? default(EventDescription) : new EventDescription(Event); }
        }

        public void Play()
        {
            if (string.IsNullOrEmpty(Event))
            {
                return;
            }
            if (!m_instance.isValid())
            {
                m_instance = RuntimeManager.CreateInstance(Event);
                RuntimeManager.AttachInstanceToGameObject(m_instance, transform);
            }
            if (OverrideAttenuation)
            {
                m_instance.setProperty(EVENT_PROPERTY.MINIMUM_DISTANCE, OverrideMinDistance);
                m_instance.setProperty(EVENT_PROPERTY.MAXIMUM_DISTANCE, OverrideMaxDistance);
            }
            m_instance.start();
        }

        public void Stop()
        {
            if (m_instance.isValid())
            {
                m_instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
                m_instance.release();
            }
            m_instance = default(EventInstance);
        }

        public void SetParameter(string name, float value, bool ignoreseekspeed = false)
        {
            if (m_instance.isValid())
            {
                m_instance.setParameterByName(name, value, ignoreseekspeed);
            }
        }

        public bool IsPlaying()
        {
            if (!m_instance.isValid())
            {
                return false;
            }
            PLAYBACK_STATE state;
            m_instance.getPlaybackState(out state);
            return state != PLAYBACK_STATE.STOPPED;
        }

        private void OnDestroy()
        {
            Stop();
        }
    }
}
