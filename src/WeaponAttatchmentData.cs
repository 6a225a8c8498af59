/*
 * Serializable pairing of a fine attachment slot with the transforms an attachment is mounted on,
 * read by TABGWeapon.Attatch.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponAttatchmentData
{
	public TABGWeapon.AttatchSlot slot;

	public Transform[] attachParents;

	public WeaponAttatchmentData(TABGWeapon.AttatchSlot slot, Transform[] attachParents)
	{
		this.slot = slot;
		this.attachParents = attachParents;
	}
}
