/*
 * Holds an optional LootPreset override on a loot position object, such as those LootArea creates.
 */
using UnityEngine;

public class LootTagPos : MonoBehaviour
{
	public LootPreset lootPresetOverride;
}
