/*
 * Spawns the mExplosion prefab at a raycast hit point, turned so that its forward axis points
 * along the surface normal.
 */
using System;
using UnityEngine;

public class ExplodeOnImpact : MonoBehaviour
{
	private void Start()
	{
	}

	public void ExplodeShit(RaycastHit hit)
	{
		Quaternion rotation = default(Quaternion);
		rotation.SetLookRotation(hit.normal);
		UnityEngine.Object.Instantiate<GameObject>(this.mExplosion, hit.point, rotation);
	}

	private void Update()
	{
	}

	public GameObject mExplosion;
}
