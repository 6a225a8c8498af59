/*
 * Save actions plus three confirmation states. The Comfir- spellings are the actual member names
 * and must be written that way.
 */
using UnityEngine;
using UnityEditorInternal;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace NorneRix.PrefabBrush
{
    public enum PB_SaveOptions
    {
        New,
        Open,
        Save,
        SaveAs,
        ComfirationOverwrite,
        ComfirmationDelete,
        ComfirmationOpen
    }
}
