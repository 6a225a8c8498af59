// Stand-in for the FMOD Studio API (FMOD.Studio): the table behind the handles. Every event
// instance, VCA volume, global parameter and loaded bank that the game sets is kept here, so that
// the handles (structs, as in the library) read back what was set through any copy of them.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMOD.StandIn
{
    internal sealed class EventState
    {
        public string Path;
        public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        public bool Released;
        public float Volume = 1f;
        public float Pitch = 1f;
        public int TimelinePosition;
        public ATTRIBUTES_3D Attributes;
        public Transform AttachedTransform;
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        public readonly Dictionary<EVENT_PROPERTY, float> Properties = new Dictionary<EVENT_PROPERTY, float>();
    }

    internal static class StudioState
    {
        private static int s_nextHandle = 1;
        private static readonly Dictionary<int, EventState> s_instances = new Dictionary<int, EventState>();

        public static readonly Dictionary<string, float> GlobalParameters = new Dictionary<string, float>();
        public static readonly Dictionary<string, float> VcaVolumes = new Dictionary<string, float>();
        public static readonly Dictionary<string, int> LoadedBanks = new Dictionary<string, int>();

        public static int CreateInstance(string path)
        {
            int handle = s_nextHandle++;
            s_instances[handle] = new EventState { Path = path };
            return handle;
        }

        public static EventState Find(int handle)
        {
            EventState state;
            return s_instances.TryGetValue(handle, out state) ? state : null;
        }

        public static void Free(int handle)
        {
            s_instances.Remove(handle);
        }
    }
}
