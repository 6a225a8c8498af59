// Stand-in for the Unity engine (UnityEngine.Networking): the game imports this namespace but uses
// none of its types, so the stand-in only makes the namespace exist, with one internal marker type.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker
    {
    }
}
