// Stand-in for the FMOD Studio API (FMOD, FMOD.Studio): the result codes, vectors, 3D attributes,
// enums and parameter structs that the game's calls pass and receive. Nothing is played.
namespace FMOD
{
    public enum RESULT
    {
        OK = 0,
        ERR_INVALID_HANDLE = 30,
        ERR_EVENT_NOTFOUND = 74
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING = 0,
        STOPPED = 2,
        STOPPING = 4
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT = 0,
        IMMEDIATE = 1
    }

    public enum EVENT_PROPERTY
    {
        MINIMUM_DISTANCE = 3,
        MAXIMUM_DISTANCE = 4
    }

    public struct PARAMETER_ID
    {
        public uint data1;
        public uint data2;
    }

    public struct PARAMETER_DESCRIPTION
    {
        public PARAMETER_ID id;
        public float minimum;
        public float maximum;
    }
}
