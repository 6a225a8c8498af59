/*
 * Toggle callback target whose handler ignores the value and does nothing.
 */
using UnityEngine;

public class DevModeActivatorEditor : MonoBehaviour
{
    #region Methods

    public void OnValueChanged(bool toggleIsOn)
    {
    }

    #endregion
}
