// Stand-in for the FMOD Studio API (FMOD.Studio): EventDescription, the handle of an event's
// definition, named by its path. No banks are read, so an event has no known length (0 ms) and no
// known parameters: a parameter description is not found.
namespace FMOD.Studio
{
    public struct EventDescription
    {
        internal readonly string m_path;

        internal EventDescription(string path)
        {
            m_path = path;
        }

        public bool isValid()
        {
            return !string.IsNullOrEmpty(m_path);
        }

        public RESULT getLength(out int length)
        {
            length = 0;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = default(PARAMETER_DESCRIPTION);
            return isValid() ? RESULT.ERR_EVENT_NOTFOUND : RESULT.ERR_INVALID_HANDLE;
        }
    }
}
