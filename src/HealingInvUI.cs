/*
 * Shows how many of one healing item the local player carries. It requests healing with that item
 * when its key is pressed outside chat, using the medkit key if isMedkit is set and the bandage
 * key otherwise.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HealingInvUI : MonoBehaviour
{
    public bool isMedkit;
    public Pickup healingItem;

    public TextMeshProUGUI quantityText;
    public Image icon;

    public void Redraw()
    {
        int itemCount = Player.localPlayer.m_inventory.GetPickupTypeCountInInventory(healingItem.m_itemIndex);

        // With none carried, the icon and count both hide, but the text is still set, so it reads
        // "0x".
        icon.enabled = itemCount > 0;
        
        quantityText.enabled = icon.enabled;
        quantityText.text = itemCount.ToString() + "x";
    }

    void Update()
    {
        if (isMedkit)
        {
            if (TABGInput.PlayerActions.Instance.MedkitHeal.WasPressed && !TABGChat.inChat)
            {
                InventoryUI.RequestHealingUsingItemType(healingItem.m_itemIndex);
            }
        }
        else
        {
            if (TABGInput.PlayerActions.Instance.BandageHeal.WasPressed && !TABGChat.inChat)
            {
                InventoryUI.RequestHealingUsingItemType(healingItem.m_itemIndex);
            }
        }
        
    }
}
