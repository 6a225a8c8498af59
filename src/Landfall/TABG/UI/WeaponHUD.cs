/*
 * Rebuilds the weapon HUD from the local player's three weapon slots, spawning one WeaponHUDObject
 * per filled slot and marking the slot the weapon handler holds as selected.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Landfall.TABG.UI
{
    public class WeaponHUD : MonoBehaviour
    {
     
        List<GameObject> spawnedObjects = new List<GameObject>();
        public GameObject weaponObjectPrefab;

        public void Redraw()
        {
            // Every redraw starts from scratch, destroying the previous row of objects.
            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                Destroy(spawnedObjects[i]);
            }
            spawnedObjects.Clear();

            {
                // Slots are drawn in fixed order 01, 02, 03; with slot 02 empty only two objects
                // are spawned, for 01 and 03.
                var slot = Player.localPlayer.m_inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot01);
                DrawSlot(slot, Player.localPlayer.m_weaponHandler.CurrentWeapon == Pickup.EquipSlots.WeaponSlot01);

                slot = Player.localPlayer.m_inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot02);
                DrawSlot(slot, Player.localPlayer.m_weaponHandler.CurrentWeapon == Pickup.EquipSlots.WeaponSlot02);

                slot = Player.localPlayer.m_inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot03);
                DrawSlot(slot, Player.localPlayer.m_weaponHandler.CurrentWeapon == Pickup.EquipSlots.WeaponSlot03);
            }
        }

        public void DrawSlot(Inventory.WeaponSlot slot, bool selected = false)
        {
            // Null and empty slots spawn nothing, so the HUD shows fewer entries rather than gaps.
            if (slot == null)
                return;
            if (slot.IsEmpty)
                return;

            var obj = Instantiate(weaponObjectPrefab, transform).GetComponent<WeaponHUDObject>();

            // Setup's return value is what gets tracked for the next Redraw to destroy.
            spawnedObjects.Add(obj.Setup(slot,selected));
        }
    }
}
