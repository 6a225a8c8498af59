// Stand-in for World Creator 3 and its Unity bridge (WorldCreator3.Util,
// WorldCreator3.Util.Serialization, Assets.WorldCreatorUnityBridge.Source.Util,
// Assets.WorldCreatorUnityBridge.Source.GottaGoFast.Configuration): the namespaces, which the
// game's copy of the bridge imports without using anything from them.
namespace WorldCreator3.Util
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}

namespace WorldCreator3.Util.Serialization
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}

namespace Assets.WorldCreatorUnityBridge.Source.Util
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}

namespace Assets.WorldCreatorUnityBridge.Source.GottaGoFast.Configuration
{
    // Keeps the namespace in the compiled library, which drops a namespace with no type.
    internal static class NamespaceMarker
    {
    }
}
