// Stand-in for the Unity engine (UnityEngine): AudioClip, an asset that holds no samples here; the
// game reads only its name.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
