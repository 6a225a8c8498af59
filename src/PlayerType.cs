/// <summary>
/// Byte pack tiers. TABG_UNDEFINED is last at 3, so the default 0 is TABG_FreePack, not
/// TABG_UNDEFINED.
/// </summary>
public enum PlayerType : byte
{
    TABG_FreePack,
    TABG_Premium_Pack,
    TABG_Founders_Pack,
    TABG_UNDEFINED
}
