/*
 * Six axis directions in opposite pairs, Up/Down, Left/Right and Forward/Backward. Up is 0.
 */
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_Direction
    {
        Up,
        Down,
        Left,
        Right,
        Forward,
        Backward
    }
}
