/*
 * Adjusts the damage of a parent ProjectileHit once at start: it multiplies the damage by
 * dmgMultiplier, or replaces it when setDMG is positive.
 */
using UnityEngine;

public class ParentBulletStats : MonoBehaviour
{
    public float setDMG = -1f;

    public float dmgMultiplier = 1f;

    private void Start()
    {
        ProjectileHit componentInParent = GetComponentInParent<ProjectileHit>();
        componentInParent.damage *= dmgMultiplier;
        if (setDMG > 0f)
        {
            // The default of -1 keeps the multiplied value; a set value is divided by
            // PlayerDeath.globalDmgMultiplier.
            componentInParent.damage = setDMG / PlayerDeath.globalDmgMultiplier;
        }
    }
}
