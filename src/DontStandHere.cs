/*
 * While the local player, not skydiving, stays inside this trigger, every rigidbody in their
 * RigidbodyHolder is accelerated by force: toward the ring's current blue position when a ring
 * exists, otherwise along this object's forward axis. Other players are ignored, so each client
 * pushes only its own player.
 */
using Landfall.Network;
using UnityEngine;

public class DontStandHere : MonoBehaviour
{
	private void Start()
	{
		this.lerp = base.GetComponentInParent<PhysicsLerp>();
	}

	private void OnTriggerStay(Collider other)
	{
		Player component = other.transform.root.GetComponent<Player>();
		if (component && component == Player.localPlayer && !component.transform.GetComponent<Skydiving>().isSkydiving)
		{
			if (TheRing.Instance)
			{
				foreach (Rigidbody rigidbody in component.transform.GetComponent<RigidbodyHolder>().AllRigs.ToArray())
				{
					rigidbody.AddForce((TheRing.Instance.currentBluePosition - rigidbody.transform.position).normalized * this.force, ForceMode.Acceleration);
				}
				return;
			}
			foreach (Rigidbody rigidbody2 in component.transform.GetComponent<RigidbodyHolder>().AllRigs.ToArray())
			{
				rigidbody2.AddForce(base.transform.forward.normalized * this.force, ForceMode.Acceleration);
			}
		}
	}

	private PhysicsLerp lerp;

	public float force = 0.5f;
}
