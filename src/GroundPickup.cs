using UnityEngine;

/// <summary>
/// Marker component for the player's ground pick-up helper.
/// </summary>
public class GroundPickup : MonoBehaviour
{
}
