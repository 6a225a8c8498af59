using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A clickable currency-pack card. Setup fills in the price and coin counts from a PlayFab catalog
/// item. Hovering turns the selection images on and off. A click starts a purchase of the stored
/// item ID.
/// </summary>
public class MoneyCoinPack : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
	public GameObject Setup(CatalogItem item)
	{
		base.gameObject.SetActive(true);
		this.itemID = item.ItemId;
		// Indexing a key the item lacks throws.
		uint num = item.VirtualCurrencyPrices["RM"];
		uint num2 = item.Bundle.BundledVirtualCurrencies[PlayfabKeys.MONEYCOINS_CURRENCY_KEY];
		// Integer division drops the remainder, so 499 becomes "4$".
		this.m_realMoneyCost.text = (num / 100u).ToString() + "$";
		this.m_packMoneyCoinsCount.text = num2.ToString();
		// CustomData must parse as an unsigned integer, or Parse throws. It holds the bonus coins,
		// and the base amount is the bundle total minus that bonus. For example, 1200 bundled with
		// 200 bonus shows "+200 BONUS MC" and "1000 MC".
		uint num3 = uint.Parse(item.CustomData);
		uint num4 = num2 - num3;
		this.m_bonusMoneyCoinsCount.text = string.Format("+{0} BONUS MC", num3);
		this.m_baseMoneyCoinsCount.text = string.Format("{0} MC", num4);
		return base.gameObject;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		PlayFabManager.PurchaseItem(this.itemID, null);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		for (int i = 0; i < this.m_selectionImages.Length; i++)
		{
			this.m_selectionImages[i].enabled = true;
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		for (int i = 0; i < this.m_selectionImages.Length; i++)
		{
			this.m_selectionImages[i].enabled = false;
		}
	}

	public TextMeshProUGUI m_realMoneyCost;

	public TextMeshProUGUI m_packMoneyCoinsCount;

	public TextMeshProUGUI m_bonusMoneyCoinsCount;

	public TextMeshProUGUI m_baseMoneyCoinsCount;

	public Image[] m_selectionImages;

	private string itemID;
}
