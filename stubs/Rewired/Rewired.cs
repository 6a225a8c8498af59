// Stand-in for the Rewired input system (Rewired): the namespace, which the game imports without
// using anything from it.
namespace Rewired
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}
