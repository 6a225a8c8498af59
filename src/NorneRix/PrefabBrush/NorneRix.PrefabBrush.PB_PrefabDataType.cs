/*
 * Whether an entry is a bare prefab or a prefab data record. Prefab is 0, so it is the default.
 */
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_PrefabDataType
    {
        Prefab,
        PrefabData
    }
}
