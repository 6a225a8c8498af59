/*
 * Holds one season's reward track as an asset and converts it to and from a compact text code.
 * GetBattlepassString joins the code of every level, each level joins its items' codes, and the
 * Item constructors reverse this for a single item code, resolving its identifier through the
 * game's item databases. GetColor gives the display tint for an item's importance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "TABG/Battle Pass")]
public class Battlepass : ScriptableObject
{
    public string battlepassKey;

    public BattlePassLevel[] Levels;

    /// <summary>
    /// Each level code already ends in '|', so only the final one is trimmed: a free tier of 100
    /// blue coins followed by a premium tier with gold equipable X gives "FBMC_100|PGEQ_X".
    /// </summary>
    public string GetBattlepassString()
    {
        string retStr = "";

        for (int i = 0; i < Levels.Length; i++)
        {
            retStr += Levels[i].ToString();
        }

        //Remove last '|'
        retStr = retStr.Remove(retStr.Length - 1, 1);

        return retStr;
    }

    public void DebugPrintBattlepassString()
    {
        Debug.Log(GetBattlepassString());
    }

    /// <summary>
    /// The number is a zero-based array index, so GetLevel(0) is the first tier; a value at or past
    /// Levels.Length throws IndexOutOfRangeException.
    /// </summary>
    public BattlePassLevel GetLevel(uint level)
    {
        return Levels[level];
    }

    /// <summary>
    /// All tinted tiers share alpha 160/255, so only the hue changes; Non and any other value
    /// return fully transparent black.
    /// </summary>
    public static Color GetColor(Item.ItemImportance itemItemImportance)
    {
        switch (itemItemImportance)
        {
            case Item.ItemImportance.Blue:
                return new Color(0.211f, 0.518f, 0.8196f, 160f / 255);
            case Item.ItemImportance.Purple:
                return new Color(0.746f, 0.2129f, 0.8207f, 160f / 255);
            case Item.ItemImportance.Gold:
                return new Color(1, 0.648978f, 0.1933962f, 160f / 255);
            case Item.ItemImportance.Non:
            default:
                return new Color(0, 0, 0, 0);
        }
    }

    [Serializable]
    public class BattlePassLevel
    {
        public bool free;

        public Item[] Items;

        /// <summary>
        /// Writes 'F' or 'P', then the item codes separated by '&amp;', then a closing '|' so that
        /// level codes can be concatenated; an empty Items array gives just "F|" or "P|".
        /// </summary>
        public override string ToString()
        {
            string retStr = free ? "F" : "P";

            for (int i = 0; i < Items.Length; i++)
            {
                retStr += Items[i].ToString();

                if (i != Items.Length - 1)
                {
                    retStr += "&";
                }
            }

            return retStr + "|";
        }
    }


    /// <summary>
    /// itemType decides which single field below is written when encoding and which one is filled
    /// when decoding.
    /// </summary>
    [Serializable]
    public class Item
    {
        public enum ItemType
        {
            ClothingItem,
            MoneyCoins,
            ItemPack,
            Equipable,
            VoicePack
        }

        public enum ItemImportance
        {
            Non = 0,
            Blue = 1,
            Purple = 2,
            Gold = 3
        }

        public ItemType itemType;
        public ItemImportance itemImportance;

        //Only set one of the following to not null depending on the item type
        public Gear clothingItem;
        public int moneyCoins;
        public ItemSet itemSet;
        public DatabaseEntry equipable;
        public EquipableType equipableType;
        public CatchPhraseVoice voice;

        /// <summary>
        /// Each Show method returns true only for its own itemType, telling which one of the fields
        /// above applies to this item.
        /// </summary>
        public bool ShowClothingSettings()
        {
            return itemType == ItemType.ClothingItem;
        }

        public bool ShowMoneyCoinSettings()
        {
            return itemType == ItemType.MoneyCoins;
        }

        public bool ShowItemPackSettings()
        {
            return itemType == ItemType.ItemPack;
        }

        public bool ShowEquipableSettings()
        {
            return itemType == ItemType.Equipable;
        }

        public bool ShowVoiceSettings()
        {
            return itemType == ItemType.VoicePack;
        }


        /// <summary>
        /// Writes one importance letter, a two-letter type, an underscore and an identifier, as in
        /// "BMC_100"; clothing uses the gear object's name and the other types their item ID, so
        /// the reference field for the chosen type must be non-null.
        /// </summary>
        public override string ToString()
        {
            string retStr = "";

            switch (itemImportance)
            {
                case ItemImportance.Non:
                    retStr += "N";
                    break;
                case ItemImportance.Blue:
                    retStr += "B";
                    break;
                case ItemImportance.Purple:
                    retStr += "P";
                    break;
                case ItemImportance.Gold:
                    retStr += "G";
                    break;
            }

            switch (itemType)
            {
                case ItemType.ClothingItem:
                    retStr += "CI_" + clothingItem.gameObject.name;
                    break;
                case ItemType.MoneyCoins:
                    retStr += string.Format("MC_{0}", moneyCoins);
                    break;
                case ItemType.ItemPack:
                    retStr += "IP_" + itemSet.m_itemID;
                    break;
                case ItemType.Equipable:
                    retStr += "EQ_" + equipable.itemID;
                    break;
                case ItemType.VoicePack:
                    retStr += "VP_" + voice.ItemID;
                    break;
                default:
                    throw new Exception("ITEM TYPE NOT SUPPORTED");
            }

            return retStr;
        }


        //Constructor from the battlepass string notation, otherwise extract the type and itemID and pass to constructor below
        public Item(string battlepassItemString)
        {
            // Expects one item code, not a whole level: character 0 is the importance, 1–2 the
            // type, 3 is skipped as the separator and the rest is the ID, so "GEQ_X" gives 'G',
            // "EQ" and "X"; a string under four characters throws in Substring.
            char importance = battlepassItemString[0];
            string type = battlepassItemString.Substring(1, 2);
            string itemID = battlepassItemString.Substring(4);

            Parse(type, itemID, importance);
        }

        //Constructor that will replace the type to correct enum and find the item by the itemID
        public Item(string type, string itemID, char importance)
        {
            Parse(type, itemID, importance);
        }

        /// <summary>
        /// Any importance letter other than B, P or G, 'N' included, leaves Non; each known type
        /// returns early, and an unknown one reaches the throw at the end.
        /// </summary>
        void Parse(string type, string itemID, char importance)
        {
            //Find the item Importance
            itemImportance = ItemImportance.Non;
            switch (importance)
            {
                case 'B':
                    itemImportance = ItemImportance.Blue;
                    break;
                case 'P':
                    itemImportance = ItemImportance.Purple;
                    break;
                case 'G':
                    itemImportance = ItemImportance.Gold;
                    break;
            }

            switch (type)
            {
                case "CI":
                    itemType = ItemType.ClothingItem;

                    // On a failed lookup only an error is logged, leaving itemType as ClothingItem
                    // with clothingItem still null.
                    if (GearDatabase.Instance.TryGetGearItemFromItemID(itemID, out GearDataEntry gear))
                    {
                        clothingItem = gear.m_gear;
                        return;
                    }

                    Debug.LogError("Failed to get gear from ItemID needed for battle pass item: " + itemID);
                    return;
                case "MC":
                    itemType = ItemType.MoneyCoins;
                    // A non-numeric ID makes int.Parse throw FormatException.
                    moneyCoins = int.Parse(itemID);
                    return;
                case "IP":
                    itemType = ItemType.ItemPack;
                    itemSet = ItemSetDatabase.GetSet(itemID);
                    return;
                case "EQ":
                    itemType = ItemType.Equipable;
                    // The lookup also fills equipableType through its out parameter, so both
                    // fields are set together.
                    equipable = EquipableDatabase.GetItem(itemID, out equipableType);
                    return;
                case "VP":
                    itemType = ItemType.VoicePack;
                    voice = CatchPhraseBank.Instance.GetVoiceFromItemID(itemID);
                    return;
            }

            throw new Exception("COULD NOT FIND ITEM TYPE WHEN PARSING " + type);
        }
    }
}
