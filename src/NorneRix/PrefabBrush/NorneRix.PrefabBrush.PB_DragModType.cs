/*
 * Which transform part a drag changes: position, rotation or scale.
 */
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_DragModType
    {
        Position,
        Rotation,
        Scale
    }
}
