/*
 * Tabs of the prefab brush tool. About is 0, so it is the default, and PrefabErase is last at 4.
 */
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_ActiveTab
    {
        About,
        PrefabPaint,
        Settings,
        Saves,
        PrefabErase
    }
}
