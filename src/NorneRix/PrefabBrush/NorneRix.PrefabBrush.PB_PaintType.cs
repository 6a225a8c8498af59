/*
 * Placement modes: surface, physics or single. Surface is 0, so it is the default.
 */
using UnityEngine;
using System;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_PaintType
    {
        Surface,
        Physics,
        Single
    }
}
