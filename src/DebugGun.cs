/*
 * Every frame advances each child gun's fire and burst counters and calls Shoot from this
 * transform, then marks every ProjectileHit in the scene as owned.
 */
using System;
using UnityEngine;

public class DebugGun : MonoBehaviour
{
	private void Start()
	{
		this.gun = base.GetComponentsInChildren<Gun>();
	}

	private void Update()
	{
		for (int i = 0; i < this.gun.Length; i++)
		{
			this.gun[i].counter += Time.deltaTime;
			this.gun[i].counter_Burst += Time.deltaTime;
			this.gun[i].Shoot(base.transform, false, null, false, null, true, false, -1);
		}
		foreach (ProjectileHit projectileHit in UnityEngine.Object.FindObjectsOfType<ProjectileHit>())
		{
			projectileHit.SetOwnership(true);
		}
	}

	private Gun[] gun;
}
