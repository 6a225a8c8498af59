/*
 * Redraws each grenade slot widget from the local player's inventory and marks the selected one.
 * The i-th widget shows the i-th inventory grenade slot, so the inventory needs at least as many
 * slots as there are widgets.
 */
using UnityEngine;

public class GrenadeSlotVisualiser : MonoBehaviour
{
    public GrenadeSlotVisualiserSlot[] grenadeSlots = new GrenadeSlotVisualiserSlot[0];
    
    void Start()
    {
        Redraw();
    }

    public void Redraw()
    {
        Inventory inv = Player.localPlayer.m_inventory;

        for (int i = 0; i < grenadeSlots.Length; i++)
        {
            grenadeSlots[i].Redraw(inv.GrenadeSlots[i], i == inv.CurrentlySelectedGrenadeSlot);
        }
    }
}
