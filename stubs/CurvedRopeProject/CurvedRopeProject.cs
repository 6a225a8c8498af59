// Stand-in for the curved rope asset (CurvedRopeProject): the namespace, which the game imports
// without using anything from it.
namespace CurvedRopeProject
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}
