/*
 * Tases the target's whole body when this effect fires, via the PhysicsEffects on the target's
 * root.
 */
using UnityEngine;
using HeavyMetalMachines.VFX;
using Landfall.Network;

public class Taser : PlayerEffect
{
    public float taseTime = 4;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public override void DoEffect(Transform target, float rangeMultiplier)
    {
        PhysicsEffects pe = target.transform.root.GetComponent<PhysicsEffects>();
        if (pe)
        {
            // Passes a quarter of taseTime, so the default of 4 gives 1.
            pe.Tase(taseTime/4f);
        }
    }
}
