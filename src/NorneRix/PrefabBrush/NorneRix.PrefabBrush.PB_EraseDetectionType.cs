/*
 * Finds what to erase by a collision test or by distance. Collision is 0, so it is the default.
 */
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_EraseDetectionType
    {
        Collision,
        Distance
    }
}
