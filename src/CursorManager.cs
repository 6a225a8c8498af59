using System.Collections;
using UnityEngine;

/// <summary>
/// Hides the main-menu mouse cursor for a while, as while the menu's doors are still closed.
/// </summary>
public class CursorManager : MonoBehaviour
{
    public static CursorManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Hides the cursor and shows it again after the given real-time seconds; a new call replaces
    /// the running wait, so 0 shows it again at once.
    /// </summary>
    public void HideMainMenuMouseForSecounds(float seconds)
    {
        StopAllCoroutines();
        if (seconds <= 0f)
        {
            Cursor.visible = true;
            return;
        }
        Cursor.visible = false;
        StartCoroutine(ShowMouseAfter(seconds));
    }

    private IEnumerator ShowMouseAfter(float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        Cursor.visible = true;
    }
}
