/*
 * Spawns objectToAdd at the target root's position and rotation, parented to that root.
 */
using UnityEngine;

public class PlayerEffectAddObject : PlayerEffect
{
	public GameObject objectToAdd;

	public override void DoEffect(Transform target, float multiplier)
	{
		Object.Instantiate(objectToAdd, target.root.position, target.root.rotation, target.root);
	}
}
