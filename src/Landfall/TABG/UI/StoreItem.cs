/*
 * One thrift-shop tile. Both public Setup overloads run a shared private Setup that fills name,
 * price and ownership and hides both icons, then turn on either a camera-rendered gear preview or
 * a voice sprite. Clicking an unowned item opens the purchase confirmation when affordable, else
 * switches to the MoneyCoins page; hovering drives the handler's selected-name label.
 */
using FMODUnity;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
	public class StoreItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public RawImage m_icon;
		public Image m_spriteIcon;
		public TextMeshProUGUI m_itemDisplayNameText;
		public TextMeshProUGUI m_cost;

		string itemID;
		
		bool owned;

		public StoreItem Setup(CatalogItem item, GearDataEntry gear, int index)
		{
			Setup(item, index);
			// Enabled again after the shared Setup hid it; index picks the preview rig, so it must
			// equal the handler's slot index.
			m_icon.enabled = true;
			PlayfabStoreUIHandler.SetupGearCamera(gear, index, m_icon);
			return this;
		}

		public StoreItem Setup(CatalogItem item, CatchPhraseVoice voice, int index)
		{
			Setup(item, index);
			m_spriteIcon.enabled = true;
			m_spriteIcon.sprite = voice.Icon;
			return this;
		}
		void Setup(CatalogItem item, int index)
		{
			owned = PlayFabManager.ValidateOwnerShipItem(item.ItemId);
			itemID = item.ItemId;

			gameObject.SetActive(true);
			m_itemDisplayNameText.text = item.DisplayName;
			// Items without a MoneyCoins price show no cost; priced ones show e.g. "500 MC", or
			// OWNED.
			if (item.VirtualCurrencyPrices.ContainsKey(PlayfabKeys.MONEYCOINS_CURRENCY_KEY)) {
				m_cost.text = owned ? "OWNED" : item.VirtualCurrencyPrices[PlayfabKeys.MONEYCOINS_CURRENCY_KEY] + " MC";
				m_cost.enabled = true;
			}
			else {
				m_cost.enabled = false;
			}


			m_icon.enabled = false;
			m_spriteIcon.enabled = false;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// Owned items ignore clicks.
			if (!owned) {
				if (PlayFabManager.CanAfford(itemID)) {
					PlayfabStoreUIHandler.Instance.TryPurchaseItem(itemID);
					this.GetComponentInParent<StudioEventEmitter>().Play();
				}

				else
					PlayfabStoreUIHandler.Instance.GoToStoreState(PlayfabStoreUIHandler.StoreState.MoneyCoins);


			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			PlayfabStoreUIHandler.Instance.SelectThiftStoreItem(this);
			RuntimeManager.PlayOneShot("{bec7dc81-0ecc-47cb-9a4b-4ae1bce12da8}", Vector3.zero);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			PlayfabStoreUIHandler.Instance.UnselectThiftStoreItem(this);
		}
	}
}
