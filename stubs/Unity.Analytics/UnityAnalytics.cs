// Stand-in for the Unity Analytics package (Unity.Analytics): the namespace, which the game imports
// without using anything from it.
namespace Unity.Analytics
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}
