// Stand-in for the Unity engine (UnityEngine.Playables): the game imports this namespace but uses
// none of its types, so the stand-in only makes the namespace exist, with one internal marker type.
namespace UnityEngine.Playables
{
    internal static class NamespaceMarker
    {
    }
}
