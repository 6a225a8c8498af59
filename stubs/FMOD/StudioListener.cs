// Stand-in for FMOD for Unity (FMODUnity): StudioListener, the component that marks where the
// listener is (a camera or the player). Nothing is heard, so it holds nothing beyond its
// GameObject and its enabled state.
using UnityEngine;

namespace FMODUnity
{
    public class StudioListener : MonoBehaviour
    {
    }
}
