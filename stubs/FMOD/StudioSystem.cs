// Stand-in for the FMOD Studio API (FMOD.Studio): System, the Studio system handle that
// FMODUnity.RuntimeManager.StudioSystem gives. Global parameters read back as set.
using FMOD.StandIn;

namespace FMOD.Studio
{
    public struct System
    {
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            StudioState.GlobalParameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            return StudioState.GlobalParameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }
    }
}
