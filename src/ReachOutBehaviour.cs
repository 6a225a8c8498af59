using UnityEngine;

/// <summary>
/// Pulls the right hand toward a target while an action such as reviving or defusing runs; each
/// call reports how far the hand still is from the target.
/// </summary>
public class ReachOutBehaviour : MonoBehaviour
{
	public float reachForce = 1000f;

	private Rigidbody hand;

	private void Awake()
	{
		hand = GetComponentInChildren<HandRight>().GetComponent<Rigidbody>();
	}

	public float Reach(Transform target)
	{
		Vector3 toTarget = target.position - hand.position;
		hand.AddForce(Vector3.ClampMagnitude(toTarget, 1f) * reachForce * Time.deltaTime, ForceMode.Acceleration);
		return toTarget.magnitude;
	}
}
