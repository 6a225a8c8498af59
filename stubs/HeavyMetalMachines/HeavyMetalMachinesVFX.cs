// Stand-in for the HeavyMetalMachines effects package (HeavyMetalMachines.VFX): the namespace, which
// the game imports without using anything from it.
namespace HeavyMetalMachines.VFX
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}
