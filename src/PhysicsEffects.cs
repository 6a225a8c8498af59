/*
 * Applies a taser stun to a ragdoll. Tase sets a countdown, knocks the body down through
 * RagdollHandler, and on strong hits drops the weapon in the current weapon slot. FixedUpdate then
 * shakes every rigidbody with random torque until the countdown runs out or the player dies.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhysicsEffects : MonoBehaviour
{
    public float taserEffect;

    private RagdollHandler ragdoll;

    private RigidbodyHolder allRigs;

    private PlayerDeath death;

    private Holding holding;

    private List<Rigidbody> m_rigidbodies;

    private void Start()
    {
        ragdoll = GetComponent<RagdollHandler>();
        allRigs = GetComponent<RigidbodyHolder>();
        death = GetComponent<PlayerDeath>();
        holding = GetComponent<Holding>();
        // Keeps the holder's list reference, so the shaking covers whatever that list contains
        // when FixedUpdate runs.
        m_rigidbodies = allRigs.AllRigs;
    }

    private void FixedUpdate()
    {
        if (taserEffect > 0f && !death.dead)
        {
            taserEffect -= Time.fixedDeltaTime;
            for (int i = 0; i < m_rigidbodies.Count; i++)
            {
                Rigidbody rigidbody = m_rigidbodies[i];
                // Both torques are scaled by cos(15·time), so their strength and sign pulse about
                // 2.4 times a second; the second torque ignores mass.
                rigidbody.AddTorque(Random.insideUnitSphere * 100f * Mathf.Cos(Time.time * 15f));
                rigidbody.AddTorque(Random.insideUnitSphere * 2000f * Mathf.Cos(Time.time * 15f), ForceMode.Acceleration);
            }
        }
    }

    public void Tase(float m)
    {
        // Stun countdown and fall time are both 4·m; for example, m = 0.5 gives 2 for each.
        taserEffect = 4f * m;
        ragdoll.Fall(4f * m, false);
        Player component = base.transform.root.GetComponent<Player>();
        if (!component)
        {
            return;
        }

        // Only m above 0.3 drops anything, and only from the three weapon slots.
        if (m > 0.3f)
        {
            Pickup.EquipSlots currentWeapon = component.m_weaponHandler.CurrentWeapon;
            Pickup equipmentInSlot = component.m_inventory.GetEquipmentInSlot(currentWeapon);
            if (equipmentInSlot)
            {
                bool flag = (currentWeapon == Pickup.EquipSlots.WeaponSlot01 || currentWeapon == Pickup.EquipSlots.WeaponSlot02 || currentWeapon == Pickup.EquipSlots.WeaponSlot03);
                if (flag)
                {
                    component.m_interactionHandler.Drop(equipmentInSlot.m_itemIndex, 1, true, currentWeapon, false, false);
                }
            }
        }
    }
}
