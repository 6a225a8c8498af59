using UnityEngine;

/// <summary>
/// Marks a floor surface where LootArea places loot only rarely.
/// </summary>
public class FloorLootModifier : MonoBehaviour
{
}
