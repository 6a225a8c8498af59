/*
 * Asset loaded once from Resources under the name ItemSetDatabase, exposing every item set, the
 * subset that can be featured and the battle passes, plus lookup of a set by its ID.
 */
using UnityEngine;

/// <summary>
/// A container for futureproofing, so that instead of having to change databases and having issues regarding removing databases, instead just add a new one! Distributed DB calls if called together. Ensure string IDs match.
/// </summary>
[CreateAssetMenu(menuName = "TABG/Store/Featured Store Sets Database", fileName = "FeaturedStoreSetsDatabase")]
public class ItemSetDatabase : ScriptableObject
{
    public ItemSet[] allSets;
    public ItemSet[] featurableSets;
    public Battlepass[] battlepasses;

    static ItemSetDatabase _instance;
    static ItemSetDatabase Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed asset as null, so the load is
            // retried then; a missing asset leaves every accessor throwing.
            if (_instance == null)
            {
                _instance = Resources.Load("ItemSetDatabase") as ItemSetDatabase;
            }
            return _instance;
        }
    }
    public static ItemSet[] AllSets => Instance.allSets;
    public static ItemSet[] FeaturableSets => Instance.featurableSets;
    public static Battlepass[] AllBattlepasses => Instance.battlepasses;

    /// <summary>
    /// Linear scan returning the first set whose m_itemID equals itemID, or null if none match; a
    /// duplicate ID hides every later set with that ID.
    /// </summary>
    public static ItemSet GetSet(string itemID)
    {
        for (int i = 0; i < AllSets.Length; i++)
        {
            if (AllSets[i].m_itemID == itemID)
            {
                return AllSets[i];
            }

        }
        return null;
    }
}
