/*
 * Base for melee effects; each subclass decides what happens when the weapon hits a Damagable.
 */
using UnityEngine;

public abstract class MeleeWeaponEffect : MonoBehaviour
{
	public abstract void HitDamagable(Damagable damagable, Collision col);
}
