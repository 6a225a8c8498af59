/*
 * Subscribes TakeDmg to the Damagable damage event on Start; TakeDmg has an empty body.
 */
using UnityEngine;

public class DestructibleObject : Damagable
{
	private void Start()
	{
		this.damageActionWithInfo += this.TakeDmg;
	}

	public void TakeDmg(Vector3 dmg, Vector3 point)
	{
	}
}
