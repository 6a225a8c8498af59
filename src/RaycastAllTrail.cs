using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piercing version of RaycastTrail: every collider along the path is handed to ProjectileHit,
/// each one once, except those under the shooter's root.
/// </summary>
public class RaycastAllTrail : MonoBehaviour
{
	public LayerMask mask = -1;

	private ProjectileHit hit;

	private SpawnerHolder spawnerHolder;

	private Vector3 lastPosition;

	private List<Collider> hitColliders = new List<Collider>();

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
			if (this.hitColliders.Contains(hits[i].collider))
			{
				continue;
			}
			if (this.spawnerHolder && this.spawnerHolder.IsSpawnerRoot(hits[i].transform))
			{
				continue;
			}
			this.hitColliders.Add(hits[i].collider);
			this.hit.Hit(hits[i]);
		}
		this.lastPosition = base.transform.position;
	}
}
