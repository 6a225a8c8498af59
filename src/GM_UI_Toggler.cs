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
    /// Any single shared key is enough to deactivate the checked object.
    /// </summary>
    public void CheckMe(GM_UI_TogglerObject checkedObject)
    {
        for (int i = 0; i < KeysToDisable.Length; i++)
        {
            for (int j = 0; j < checkedObject.keys.Length; j++)
            {
                if (KeysToDisable[i] == checkedObject.keys[j])
                {
                    checkedObject.gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
