using System;

/// <summary>
/// One entry of a loot table: the items that spawn together when this entry is rolled.
/// </summary>
[Serializable]
public class LootDropWrapper
{
    public Loot[] m_loot;
}
