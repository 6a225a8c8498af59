/*
 * Singleton component whose focus-change handler takes no action.
 */
using UnityEngine;

public class CursorRefocuser : Singleton<CursorRefocuser>
{
    void OnApplicationFocus(bool hasFocus)
    {
    }
}
