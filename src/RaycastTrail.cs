using UnityEngine;

/// <summary>
/// Casts along the path the projectile moved since the last frame and hands the nearest hit that
/// counts to ProjectileHit. The shooter's own body is passed through unless hitSelf is set.
/// </summary>
public class RaycastTrail : MonoBehaviour
{
	public LayerMask mask = -1;

	public bool hitSelf;

	private ProjectileHit hit;

	private SpawnerHolder spawnerHolder;

	private Vector3 lastPosition;

	private void Start()
	{
		this.hit = base.GetComponent<ProjectileHit>();
		this.spawnerHolder = base.GetComponent<SpawnerHolder>();
		this.lastPosition = base.transform.position;
	}

	private void LateUpdate()
	{
		Vector3 path = base.transform.position - this.lastPosition;
		RaycastHit[] hits = Physics.RaycastAll(new Ray(this.lastPosition, path), path.magnitude, this.mask);
		// RaycastAll gives its hits in no particular order; they are taken from the nearest on.
		System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		for (int i = 0; i < hits.Length; i++)
		{
			if (!this.hitSelf && this.spawnerHolder && this.spawnerHolder.IsSpawnerRoot(hits[i].transform))
			{
				continue;
			}
			if (this.hit.Hit(hits[i]))
			{
				break;
			}
		}
		// Taken after the hit, so a hit that moves the projectile starts the next cast from there.
		this.lastPosition = base.transform.position;
	}
}
