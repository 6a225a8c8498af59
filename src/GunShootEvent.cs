using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Exposes the parent gun's shots as an inspector event.
/// </summary>
public class GunShootEvent : MonoBehaviour
{
    public UnityEvent shootEvent;

    // Start is called before the first frame update
    void Start()
    {
        Gun gun = GetComponentInParent<Gun>();

        // Without a parent Gun the event never fires.
        if (gun)
            gun.AddShootAction(ShootEvent);
    }
    
    public void ShootEvent()
    {
        shootEvent.Invoke();
    }
}
