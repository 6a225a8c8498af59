/*
 * Parenting choices for placed prefabs. None is 0, so by default no parenting is chosen.
 */
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_ParentingStyle
    {
        None,
        Surface,
        SingleParent,
        ClosestFromList,
        RoundRobin
    }
}
