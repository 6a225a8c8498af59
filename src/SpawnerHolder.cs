using UnityEngine;

/// <summary>
/// Remembers who fired a projectile or set off an explosion, so their own body can be skipped.
/// </summary>
public class SpawnerHolder : MonoBehaviour
{
	public Transform spawner;

	/// <summary>Whether the transform is part of the spawner's body.</summary>
	public bool IsSpawnerRoot(Transform part)
	{
		return spawner && spawner.root == part.root;
	}
}
