using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Asks the scene toggler once at start whether it should be hidden.
/// </summary>
public class GM_UI_TogglerObject : MonoBehaviour
{
    public enum DisableType { DisableObject, Custom }

    public DisableType disableType;

    public UnityEvent turnOffEvent;

    public string[] keys;
    // Start is called before the first frame update
    void Start()
    {
        // Without a toggler in the scene nothing happens.
        if (GM_UI_Toggler.instance)
        {
            GM_UI_Toggler.instance.CheckMe(this);
        }
    }
}
