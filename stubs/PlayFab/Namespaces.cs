// Stand-in for the PlayFab SDK (PlayFab): namespaces that the game imports but takes no type from.
namespace PlayFab.EconomyModels
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}

namespace PlayFab.MultiplayerModels
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}

namespace PlayFab.Json
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}
