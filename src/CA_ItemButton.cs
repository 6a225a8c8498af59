/*
 * Buys a shop item when its button is pressed, if the player has enough money.
 */
using UnityEngine;
using UnityEngine.UI;
using Landfall.TABG.UI;
using Landfall.Network;
using TMPro;

public class CA_ItemButton : MonoBehaviour {
    public CA_ShopItem item;

    public void Buy() {
        if (GM_Money.instance.CanBuy(item.cost)) {
            // In a network match the purchase goes to the server as a request carrying cost, item
            // index, ammo index, ammo count and attachments. The method then returns without
            // spending money locally.
            if (PhotonServerConnector.IsNetworkMatch) {

                Pickup component = item.item.GetComponent<Pickup>();
                Gun component2 = item.item.GetComponent<Gun>();
                Debug.LogError("Requesting to buy eh.. SOmething");

                // If its a gun, we get its ammo type. If its an item or anything else, we get -1
                int itemIndex = (!(component2 != null) || !(component2.m_ammoType != null)) ? -1 : component2.m_ammoType.GetComponent<Pickup>().m_itemIndex;
                BuyGunWrapper buyGunWrapper = new BuyGunWrapper((float)item.cost, component.m_itemIndex, itemIndex, item.ammo, item.attachments);
                PhotonServerHandler.instance.RequestBuyWeapon(buyGunWrapper);
                return;
            }


            // Offline, the money is spent first and a new copy of the item's Pickup is picked up
            // only if Buy succeeds.
            if (GM_Money.instance.Buy(item.cost)) {
                Player.localPlayer.m_interactionHandler.PickUp(Instantiate<Pickup>(item.item.GetComponent<Pickup>()), false, Pickup.EquipSlots.None, InteractionHandler.PickupMode.Full);
            }
        }
    }
}
