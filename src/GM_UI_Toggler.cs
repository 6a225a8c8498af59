using UnityEngine;

/// <summary>
/// Hides UI objects whose keys match any key in KeysToDisable.
/// </summary>
public class GM_UI_Toggler : MonoBehaviour
{
    public string[] KeysToDisable;
    public static GM_UI_Toggler instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Any single shared key is enough to turn the checked object off: a Custom object runs its
    /// own turn-off event once, any other is deactivated.
    /// </summary>
    public void CheckMe(GM_UI_TogglerObject checkedObject)
    {
        for (int i = 0; i < KeysToDisable.Length; i++)
        {
            for (int j = 0; j < checkedObject.keys.Length; j++)
            {
                if (KeysToDisable[i] == checkedObject.keys[j])
                {
                    if (checkedObject.disableType == GM_UI_TogglerObject.DisableType.Custom)
                    {
                        checkedObject.turnOffEvent.Invoke();
                    }
                    else
                    {
                        checkedObject.gameObject.SetActive(false);
                    }
                    return;
                }
            }
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
