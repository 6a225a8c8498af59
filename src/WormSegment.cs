using UnityEngine;

/// <summary>
/// Marker component for one segment of the worm-like dropper; SpawnDropperSegments copies it.
/// </summary>
public class WormSegment : MonoBehaviour
{

}
