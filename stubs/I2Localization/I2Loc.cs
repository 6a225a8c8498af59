// Stand-in for I2 Localization (I2.Loc): the namespace, which the game imports without using
// anything from it.
namespace I2.Loc
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}
