/*
 * Erase targets: prefabs in the brush or prefabs within bounds.
 */
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_EraseTypes
    {
        PrefabsInBrush,
        PrefabsInBounds
    }
}
