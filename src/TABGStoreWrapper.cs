/*
 * Keeps the client's copy of store state: shop listings, coin balance and what the player owns,
 * each filled by its Add or Set method and queried through the DoesOwn methods. Gear IDs are
 * stored upper-cased, while voice and pass IDs are compared exactly as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

public class TABGStoreWrapper
{
	public List<CatalogItem> ThriftShopItems { get; private set; }

	public List<CatalogItem> WeeklyShopItems { get; private set; }

	public List<CatalogItem> MoneyCoinPacks { get; private set; }

	public List<string> OwnedCatchPhraseVoices { get; set; }

	public int MoneyCoins { get; private set; }

	private Dictionary<string, GearDataEntry> OwnedGearItems { get; set; }

	public Dictionary<EquipableType, Dictionary<string, DatabaseEntry>> OwnedEquipableItems = new Dictionary<EquipableType, Dictionary<string, DatabaseEntry>>();

	public List<string> OwnedBattlepasses = new List<string>();

	public Dictionary<string, Battlepass> DownloadedBattlepasses = new Dictionary<string, Battlepass>();

	public TABGStoreWrapper(int moneyCoins)
	{
		MoneyCoins = moneyCoins;
		OwnedGearItems = new Dictionary<string, GearDataEntry>();
		OwnedCatchPhraseVoices = new List<string>();
	}

	public void AddOwnedCatchPhraseVoice(string itemID)
	{
		// A voice is recorded only if the catch-phrase bank knows it, and Find returning null
		// means the ID is not yet listed, so duplicates are skipped.
		if (CatchPhraseBank.Instance.GetVoiceFromItemID(itemID) == null)
		{
			Debug.LogError("Cant find voice: " + itemID);
		}
		else if (OwnedCatchPhraseVoices.Find((string v) => v == itemID) == null)
		{
			OwnedCatchPhraseVoices.Add(itemID);
		}
	}

	public void AddOwnedEquipable(string itemId, EquipableType equipableType)
	{
		// The inner dictionary for a type is created on first use; an ID already present is
		// ignored, and one the database cannot resolve is not added.
		if (!OwnedEquipableItems.ContainsKey(equipableType))
		{
			OwnedEquipableItems.Add(equipableType, new Dictionary<string, DatabaseEntry>());
		}
		if (!OwnedEquipableItems[equipableType].ContainsKey(itemId))
		{
			DatabaseEntry item = EquipableDatabase.GetItem(itemId, equipableType);
			if (item != null)
			{
				OwnedEquipableItems[equipableType].Add(itemId, item);
			}
		}
	}

	public List<GearDataEntry> GetGearByType(Gear.GearType gType)
	{
		return (from g in OwnedGearItems.Values
			where g.m_gear.GearT == gType
			select g).ToList();
	}

	public void AddOwnedGearItem(string id, GearDataEntry newItem)
	{
		// Upper-casing the key here and in DoesOwnItem makes gear lookups ignore case, so "abc"
		// and "ABC" count as one item and the first entry added is kept.
		if (!OwnedGearItems.ContainsKey(id.ToUpper()))
		{
			OwnedGearItems.Add(id.ToUpper(), newItem);
		}
	}

	public void AddFeauturedShopItems(List<CatalogItem> items)
	{
		// The shop setters replace the whole list rather than appending to it, and each list stays
		// null until its setter runs.
		WeeklyShopItems = items;
	}

	public void AddThriftShopItems(List<CatalogItem> items)
	{
		ThriftShopItems = items;
	}

	public void AddMoneyPacks(List<CatalogItem> moneyPacks)
	{
		MoneyCoinPacks = moneyPacks;
	}

	public bool DoesOwnItem(string itemId)
	{
		return OwnedGearItems.ContainsKey(itemId.ToUpper());
	}

	public bool DoesOwnCatchPhraseVoice(string itemId)
	{
		return OwnedCatchPhraseVoices.Contains(itemId);
	}

	public bool DoesOwnBattlePass(string itemId)
	{
		return OwnedBattlepasses.Contains(itemId);
	}

	public void SetMoneyCoins(int moneyCoins)
	{
		MoneyCoins = moneyCoins;
	}

	public void AddOwnedBattlepass(string itemID)
	{
		if (!OwnedBattlepasses.Contains(itemID))
		{
			OwnedBattlepasses.Add(itemID);
		}
	}
}
