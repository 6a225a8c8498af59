/// <summary>
/// Central string and char constants for reading and writing PlayFab title data, per-player data,
/// currency codes, store and catalog identifiers, item classes, cron settings and cloud script
/// names. Each value must match the name stored on the PlayFab side, so renaming a field is
/// harmless but changing a string cuts the link to existing data. Some values are encoded strings
/// that other code splits: pipe characters separate elements, and catchphrase elements carry a
/// prefix ending in the split character.
/// </summary>
public static class PlayfabKeys
{
	//Title Data
	public static readonly string IP_REFRESH = "SERVER_IP_TEST";
	public static readonly string MESSAGE_OF_THE_DAY_KEY = "MOTD";
	public static readonly string NOTIFICATION_OF_THE_DAY_KEY = "NOTD";

	//Player data
	public static readonly string GEAR_KEY = "CurrentGear";
	public static readonly string COLOUR_KEY = "CurrentColour";
	public static readonly string REAL_MONEY_KEY = "RM";
	public static readonly string TABG_COINS_KEY = "TC";
	public static readonly string OWNED_STOCK_KEY = "OwnedStockData";
	public static readonly string EQUIPED_PARROT_KEY = "EquipedParrot";
	public static readonly string EQUIPED_DRIP_KEY = "EquipedDrip";
	public static readonly string EQUIPED_CATCHPHRASE_KEY = "Catchphrase";
	public static readonly string EQUIPED_MUSIC_KEY = "EquipedMusic";

	/// <summary>
	/// Default values kept next to the equip keys above; STANDARD_DRIP and STANDARD_CATCHPHRASE are
	/// pipe-separated strings rather than single IDs.
	/// </summary>
	public static readonly string STANDARD_PARROT = "CHAT_PARROT";
	public static readonly string STANDARD_DRIP = "NULL&-1|NULL&-1|NULL&-1|NULL&-1|NULL&-1|NULL&-1"; //Syntax being [OriginalItemID & Modulated Colour Idx] 6 times
	/// <summary>
	/// Five pipe-separated elements; the fourth begins with CATCHPHRASE_VOICE_BEGIN_KEY, so
	/// splitting it on CATCHPHRASE_ELEMENT_SPLIT_KEY gives the prefix and the voice name.
	/// </summary>
	public static readonly string STANDARD_CATCHPHRASE = "I|AM|ALIVE|Voice:Ryan|1";
	public static readonly string STANDARD_MUSIC = "MUSIC_STANDARD";

	public static readonly string PLAYER_TYPE_KEY = "playerType";
	public static readonly string PLAYER_INVENTORY_GOT_KEY = "playerInventoryGet";

	public static readonly string MONEYCOINS_CURRENCY_KEY = "MC";

	//Playfab Entity Keys
	public static readonly string LANDFALL_CATALOG_KEY = "LANDFALL_CATALOG";
	public static readonly string DEBUG_FEATURED_PLAYFAB_STORE_ID_KEY = "DEBUG_FeaturedShop";
	public static readonly string FEATURED_PLAYFAB_STORE_ID_KEY = "FeaturedShop";
	public static readonly string THRIFTSHOP_PLAYFAB_STORE_ID_KEY = "ThriftShop";

	public static readonly string THRIFTSHOP_VALID_PLAYFAB_STORE_ID_KEY = "ThriftShopVALID";
	public static readonly string THRIFTSHOP_GOTTEN_KEY = "ThriftShopGet";
	public static readonly string FEATUREDSHOP_GOTTEN_KEY = "WeeklyShopGet";

	public static readonly string MONEYCOINS_PLAYFAB_CLASS_KEY = "Moneycoins";
	public static readonly string ITEM_SET_CLASS_KEY = "ITEM_SET";
	public static readonly string BATTLE_PASS_ITEM_CLASS_KEY = "BATTLE_PASS";
	public static readonly string CLOTHING_ITEM_CLASS_KEY = "Clothing";
	public static readonly string VOICE_ITEM_CLASS_KEY = "CatchPhraseVoice";
	public static readonly string BANNED_STORE_ITEM_KEY = "BANNED_STORE_ITEM";

	/// <summary>
	/// Cron expression and next-update timestamp keys come in matching pairs for the thrift shop
	/// and the weekly shop.
	/// </summary>
	public static readonly string THRIFT_SHOP_CRON_EXPRESSION_KEY = "THRIFT_SHOP_CRON";
	public static readonly string THRIFT_SHOP_NEXT_TIME_STAMP_KEY = "THRIFT_SHOP_UPDATE_TIME_STAMP";
	public static readonly string WEEKLY_SHOP_NEXT_TIME_STAMP_KEY = "WEEKLY_SHOP_UPDATE_TIME_STAMP";
	public static readonly string WEEKLY_SHOP_CRON_EXPRESSION_KEY = "WEEKLY_SHOP_CRON";

	/// <summary>
	/// Both prefixes end with the same ':' as CATCHPHRASE_ELEMENT_SPLIT_KEY, so an element starting
	/// with either splits into two parts when the rest holds no further colon.
	/// </summary>
	public static readonly string CATCHPHRASE_WORD_BEGIN_KEY = "Word:";
	public static readonly string CATCHPHRASE_VOICE_BEGIN_KEY = "Voice:";

	//Battlepass
	public static readonly string BATTLE_PASS_ENTITY_OBJECT_KEY = "BattlepassStats";

	public static readonly string TMP_BATTLE_PASS_NAME = "BATTLE_PASS_SEASON01";

	public static readonly char CATCHPHRASE_ELEMENT_SPLIT_KEY = ':';

	//Cloudscript
	public static readonly string ON_BATTLE_PASS_PURCHASE_CLOUDSCRIPT = "HasBoughtBattlepass";
}
