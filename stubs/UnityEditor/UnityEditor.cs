// Stand-in for the Unity editor (UnityEditor, UnityEditor.SceneManagement, UnityEditorInternal): the
// namespaces, which the game's editor-side files import without calling anything from them. Nothing of
// the editor is called at compile time (the impostor sprite outline is reached by reflection and is
// absent here), so no editor type is declared. A namespace that holds no type is not written into the
// compiled assembly, so each one carries a single internal type that keeps it visible to the game's
// build.
namespace UnityEditor
{
    internal static class UnityEditorNamespace
    {
    }
}

namespace UnityEditor.SceneManagement
{
    internal static class UnityEditorSceneManagementNamespace
    {
    }
}

namespace UnityEditorInternal
{
    internal static class UnityEditorInternalNamespace
    {
    }
}
