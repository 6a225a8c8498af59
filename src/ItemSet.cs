/*
 * Inspector-edited asset describing one shop bundle: its ID and display name, the gear,
 * catchphrase words, voices, nested sets and equipables it grants, the money coins bundled with it
 * and its money-coin cost. m_itemID is the key ItemSetDatabase.GetSet matches on, and the first
 * match wins, so it must be unique among all sets.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All Assets that are part of the kit fit that for shops. It needs to appear in THE GLOBAL setdatabase,
/// </summary>
[CreateAssetMenu(menuName = "TABG/Store/Item Set")]
public class ItemSet : ScriptableObject
{
    [Header("META DATA")]
    public bool restrictSize;
    [Space(30)]
    public string m_itemID;
    public string m_displayName;

    public Sprite icon;
    public List<Gear> m_gearItems;
    public List<string> m_catchPhraseWords;
    public CatchPhraseVoice[] m_catchPhraseVoices;
    public List<ItemSet> m_packsToInclude;
    public List<DatabaseEntry> m_equipables;

    [Header("WARNING. THIS IS MONEY COINS RECIEVED. NOT COST")]
    public uint m_bundledMoneyCoins;

    [Space(30)]
    public uint m_moneyCoinCost;
    public int gearSizeLimit = 30;

    [Space(30)]
    [Header("Store Client Data")]
    public GameObject featuredStorePrefab;

    public bool banItemsFromThriftStore;
}
