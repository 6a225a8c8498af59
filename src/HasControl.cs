/*
 * Keeps the objects in objectsToRemove active while the player has either full or visual control.
 * Gaining control also restores visual control, but losing it leaves visual control unchanged. So
 * after ChangeControl(false) the objects stay active until ChangeVisualControl(false).
 */
using UnityEngine;

public class HasControl : MonoBehaviour
{
    public bool isDummy;
    public GameObject[] objectsToRemove;

    public bool hasControl = true;
    public bool hasVisualControl = true;

    void Awake()
    {
        hasVisualControl = hasControl;
        UpdateControl();
    }

    void UpdateControl()
    {
        foreach (GameObject gm in objectsToRemove)
        {
            gm.SetActive(hasControl || hasVisualControl);
        }
    }

    public void ChangeControl(bool control)
    {
        hasControl = control;
        if (control)
        {
            hasVisualControl = control;
        }
        UpdateControl();
    }

    public void ChangeVisualControl(bool control)
    {
        hasVisualControl = control;
        UpdateControl();
    }
}
