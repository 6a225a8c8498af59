/*
 * Maps a Curse.Rarity to one of four colors set on this asset, which can be created from the asset
 * menu. Any rarity outside the four listed cases falls back to the Common color.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "TABG/UI/BlessingColorLookup", order = 99999)]
public class BlessingColorLookup : ScriptableObject
{
    public Color Common;
    public Color Rare;
    public Color Epic;
    public Color Legendary;


    public Color GetColorFromRarity(Curse.Rarity rarity)
    {
        switch (rarity)
        {
            case Curse.Rarity.Common:
                return Common;
            case Curse.Rarity.Rare:
                return Rare;
            case Curse.Rarity.Epic:
                return Epic;
            case Curse.Rarity.Legendary:
                return Legendary;
            default:
                return Common;
        }
    }
}
