/*
 * Whether a saved value is applied by setting it or by multiplying with it.
 */
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_SaveApplicationType
    {
        Set,
        Multiply
    }
}
