// Stand-in for Dreamteck Splines (Dreamteck.Splines.Primitives): the namespace, which the game's
// copy of the spline class imports without using anything from it.
namespace Dreamteck.Splines.Primitives
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}
