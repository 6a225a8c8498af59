/*
 * Shows prefabs as icons or as a list. Icon is 0, so it is the default.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_PrefabDisplayType
    {
        Icon,
        List
    }
}
