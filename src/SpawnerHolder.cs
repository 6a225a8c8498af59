using UnityEngine;

/// <summary>
/// Remembers who fired a projectile or set off an explosion, so their own body can be skipped.
/// </summary>
public class SpawnerHolder : MonoBehaviour
{
	public Transform spawner;
}
