/*
 * Tracks a gun's fire cooldown for UI. Update sets prog to gun.counter divided by gun.rateOfFire,
 * calls notReadyAction every frame while the gun is cooling down, and calls readyAction once when
 * cooldown ends. Each shot's time is saved on the holding player under the item name, so a
 * re-created gun continues its cooldown.
 */
using UnityEngine;
using UnityEngine.Events;

public class GunCooldown : MonoBehaviour
{
    Gun gun;
    HoldableObject holdable;

    Pickup pickup;

    public System.Action readyAction;
    public System.Action notReadyAction;

    [HideInInspector]
    public float prog;

    bool calledReady = false;

    // Start is called before the first frame update
    void Start()
    {
        
        pickup = GetComponentInParent<Pickup>();
        holdable = GetComponentInParent<HoldableObject>();
        gun = GetComponentInParent<Gun>();
        gun.AddShootAction(Fire);

        if (!holdable.m_player)
            return;

        // Restores the time since the last saved shot: a shot at 10 s read at 10.4 s sets counter
        // to 0.4.
        gun.counter = Time.time - holdable.m_player.LoadFloat(pickup.itemName);
    }

    private void Update()
    {
        if (!holdable || !holdable.m_player)
            return;

        if(gun.counter < gun.rateOfFire)
        {
            // A counter of 0.25 with rateOfFire 0.5 gives prog 0.5.
            prog = gun.counter / gun.rateOfFire;

            calledReady = false;
            notReadyAction?.Invoke();
        }
        else
        {
            // calledReady limits readyAction to one call per cooldown; the not-ready branch resets
            // it.
            if (!calledReady)
            {
                prog = 1;

                calledReady = true;
                readyAction?.Invoke();
            }
        }
    }

    void Fire()
    {
        if(holdable.m_player)
            holdable.m_player.SaveFloat(pickup.itemName, Time.time);
    }
}
