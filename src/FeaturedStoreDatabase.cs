/*
 * ScriptableObject listing featured set packs, each an ItemSet array with a UTC timestamp string.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "TABG/Store/Featured Store Database", fileName = "FeaturedStoreDatabase")]
public class FeaturedStoreDatabase : ScriptableObject
{
    public TimedStoreFeatureSetPack[] timedFeatureStoreSets;
    /// <summary>
    /// Not cached: every TimedFeaturedSets read calls Resources.Load again, and a missing asset
    /// makes Instance null so the access throws.
    /// </summary>
    static FeaturedStoreDatabase Instance => Resources.Load("FeaturedStoreDatabase") as FeaturedStoreDatabase;
    public static TimedStoreFeatureSetPack[] TimedFeaturedSets => Instance.timedFeatureStoreSets;
}
[System.Serializable]
public class TimedStoreFeatureSetPack
{
    public ItemSet[] StoreSet;
    public string TimeStampUTC;
}
