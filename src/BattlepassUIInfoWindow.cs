/*
 * Fills the battle pass reward detail panel for one item. It plays the panel's in animation or a
 * small bounce, writes the level with a free or premium note, picks the icon and name according to
 * the item type, and shows a tinted gradient for items with an importance other than Non.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BattlepassUIInfoWindow : MonoBehaviour
{
    public MoneyCoinsIcon iconImage;
    public TextMeshProUGUI itemNameText;
    public TextMeshProUGUI additionalInformation;

    

    public GameObject buyBattlePassButton;

    public Image gradient;

    /// <summary>
    /// Taken from the same GameObject in Awake, so Configure must not run before Awake.
    /// </summary>
    CurveAnimation curveAnimation;
    bool visable;
    void Awake()
    {
        curveAnimation = GetComponent<CurveAnimation>();
    }

    public void Configure(Battlepass.Item item, int level, bool free)
    {
        // When the panel's anchored x is positive, the in animation plays and visable is set;
        // otherwise only the bounce plays.
        if(GetComponent<RectTransform>().anchoredPosition.x > 0.0f)
        {
            curveAnimation.PlayIn();
            visable = true;
        }
        else
        {
            curveAnimation.PlayBoop();
        }
        

        // Two lines, e.g. "LEVEL: 12" and "FREE REWARD".
        additionalInformation.text = string.Format("LEVEL: {0}{1}{2} REWARD", level, System.Environment.NewLine, free ? "FREE" : "PREMIUM");

        // An item type not listed here leaves the name and icon from the previously shown item in
        // place.
        switch (item.itemType)
        {
            case Battlepass.Item.ItemType.ClothingItem:
                GearDataEntry g = GearDatabase.Instance.GetDataEntry(item.clothingItem.Index);
                iconImage.Configure(g.m_icon);
                itemNameText.text = item.clothingItem.DisplayName;
                break;
            case Battlepass.Item.ItemType.MoneyCoins:
                itemNameText.text = item.moneyCoins.ToString() + " MC";
                iconImage.Configure(item.moneyCoins);
                break;
            case Battlepass.Item.ItemType.ItemPack:
                itemNameText.text = item.itemSet.m_displayName;
                iconImage.Configure(item.itemSet.icon);
                break;
            case Battlepass.Item.ItemType.Equipable:
                itemNameText.text = item.equipable.displayName;
                iconImage.Configure(item.equipable.icon);
                break;
            case Battlepass.Item.ItemType.VoicePack:
                itemNameText.text = item.voice.DisplayName;
                iconImage.Configure(item.voice.Icon);
                break;
        }

		// Importance Non hides the gradient, but its color is still updated.
		gradient.enabled = item.itemImportance != Battlepass.Item.ItemImportance.Non;
		gradient.color = Battlepass.GetColor(item.itemImportance);
    }
}
