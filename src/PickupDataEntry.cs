/*
 * Loot database entry for pickups, all of its data from ItemDataEntry.
 */
using System;

[Serializable]
public class PickupDataEntry : ItemDataEntry
{
}
