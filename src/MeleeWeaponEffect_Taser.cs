/*
 * On a melee hit, tases the struck body's root through PhysicsEffects for a quarter of taseTime (1
 * second by default) and plays particle effect 21 at the first contact point.
 */
using UnityEngine;

public class MeleeWeaponEffect_Taser : MeleeWeaponEffect
{
	public override void HitDamagable(Damagable damagable, Collision col)
	{
		PhysicsEffects physicsEffects = damagable.transform.root.GetComponent<PhysicsEffects>();
		if (physicsEffects)
		{
			physicsEffects.Tase(this.taseTime / 4f);
		}
		ParticlePlayer.PlayEffect(21, col.contacts[0].point, col.contacts[0].normal, null);
	}

	public float taseTime = 4f;
}
