// Stand-in for the FMOD Studio API (FMOD.Studio): VCA, a handle to a volume control named by its
// path. Its volume starts at 1 and reads back as set, through any handle to the same path.
using FMOD.StandIn;

namespace FMOD.Studio
{
    public struct VCA
    {
        internal readonly string m_path;

        internal VCA(string path)
        {
            m_path = path;
        }

        public RESULT getVolume(out float volume)
        {
            volume = 0f;
            if (m_path == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (!StudioState.VcaVolumes.TryGetValue(m_path, out volume))
            {
                volume = 1f;
            }
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            if (m_path == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            StudioState.VcaVolumes[m_path] = volume;
            return RESULT.OK;
        }
    }
}
