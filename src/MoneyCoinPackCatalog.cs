/*
 * Asset listing money-coin packs with coin amount, cost and bonus coins, loaded by name from
 * Resources on every MoneyCoinPacks access without caching.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "TABG/Store/MoneyCoinCatalog")]
public class MoneyCoinPackCatalog : ScriptableObject
{
    [System.Serializable]
    public class Pack
    {
        public uint MoneyCoinAmount;
        public uint RealMoneyCost; //In USD
        public uint BonusMC;
    }

    public Pack[] moneyCoinPacks = new Pack[0];

    static MoneyCoinPackCatalog Instance => Resources.Load("Money Coin Pack Catalog") as MoneyCoinPackCatalog;

    public static Pack[] MoneyCoinPacks => Instance.moneyCoinPacks;
}
