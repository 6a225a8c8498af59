using UnityEngine;

/// <summary>
/// Marks the part of a map marker that shakes in place; MarkerVisuals looks it up, and nothing in
/// the game drives it.
/// </summary>
public class LocalPositionShake : MonoBehaviour
{
}
