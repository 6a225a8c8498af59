/*
 * Scaling is off, uses one value, or uses separate values per axis. None is 0, so it is the
 * default.
 */
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_ScaleType
    {
        None,
        SingleValue,
        MultiAxis
    }
}
