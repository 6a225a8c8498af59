// Stand-in for the Unity Collections package (Unity.Collections): the namespace, which the game
// imports without using anything from it.
namespace Unity.Collections
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}
