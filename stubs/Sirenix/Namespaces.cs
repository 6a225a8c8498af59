// Stand-in for Odin Inspector and Serializer: the namespaces Sirenix.Serialization and
// Sirenix.Utilities, which the game imports without using anything from them.
namespace Sirenix.Serialization
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}

namespace Sirenix.Utilities
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}
