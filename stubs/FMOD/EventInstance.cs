// Stand-in for the FMOD Studio API (FMOD.Studio): EventInstance, a handle (a struct, as in the
// library) into the stand-in's table, so every copy of a handle refers to the same instance.
// Nothing is heard: start makes the instance PLAYING and stop makes it STOPPED (a fade-out takes no
// time). As in the library, release frees a stopped instance at once and a playing one when it stops
// (there is no audio whose end would stop it); a freed handle is no longer valid. A playing instance
// that is released has played as a one-shot and is recorded in RuntimeManager.PlayedOneShots. Parameters, volume, pitch, timeline position,
// properties and 3D attributes read back as set (a property not set reads -1, the event's own
// value; an instance attached to an object reads that object's position). Calls on an invalid
// handle return ERR_INVALID_HANDLE, and an invalid handle reads STOPPED.
using FMOD.StandIn;
using FMODUnity;

namespace FMOD.Studio
{
    public struct EventInstance
    {
        internal readonly int m_handle;

        internal EventInstance(int handle)
        {
            m_handle = handle;
        }

        private EventState State
        {
            get { return m_handle == 0 ? null : StudioState.Find(m_handle); }
        }

        public bool isValid()
        {
            return State != null;
        }

        public RESULT start()
        {
            EventState state = State;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.State = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            EventState state = State;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.State = PLAYBACK_STATE.STOPPED;
            if (state.Released)
            {
                StudioState.Free(m_handle);
            }
            return RESULT.OK;
        }

        public RESULT release()
        {
            EventState state = State;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (state.State == PLAYBACK_STATE.PLAYING)
            {
                ATTRIBUTES_3D attributes;
                get3DAttributes(out attributes);
                VECTOR at = attributes.position;
                RuntimeManager.PlayedOneShots.Add(new RuntimeManager.OneShot { Path = state.Path, Position = new UnityEngine.Vector3(at.x, at.y, at.z) });
                state.Released = true;
                return RESULT.OK;
            }
            StudioState.Free(m_handle);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            EventState eventState = State;
            state = eventState == null ? PLAYBACK_STATE.STOPPED : eventState.State;
            return eventState == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getDescription(out EventDescription description)
        {
            EventState state = State;
            description = state == null ? default(EventDescription) : new EventDescription(state.Path);
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            EventState state = State;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.Parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            EventState state = State;
            value = 0f;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            return state.Parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            EventState state = State;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.Attributes = attributes;
            return RESULT.OK;
        }

        public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
        {
            EventState state = State;
            attributes = default(ATTRIBUTES_3D);
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (state.AttachedTransform != null)
            {
                state.Attributes = state.AttachedTransform.To3DAttributes();
            }
            attributes = state.Attributes;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            EventState state = State;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.Volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            EventState state = State;
            volume = state == null ? 0f : state.Volume;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPitch(float pitch)
        {
            EventState state = State;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.Pitch = pitch;
            return RESULT.OK;
        }

        public RESULT getPitch(out float pitch)
        {
            EventState state = State;
            pitch = state == null ? 0f : state.Pitch;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setTimelinePosition(int position)
        {
            EventState state = State;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.TimelinePosition = position;
            return RESULT.OK;
        }

        public RESULT getTimelinePosition(out int position)
        {
            EventState state = State;
            position = state == null ? 0 : state.TimelinePosition;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setProperty(EVENT_PROPERTY index, float value)
        {
            EventState state = State;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.Properties[index] = value;
            return RESULT.OK;
        }

        public RESULT getProperty(EVENT_PROPERTY index, out float value)
        {
            EventState state = State;
            value = -1f;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (!state.Properties.TryGetValue(index, out value))
            {
                value = -1f;
            }
            return RESULT.OK;
        }
    }
}
