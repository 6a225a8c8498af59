/*
 * DoThing detaches this object and adds a Rigidbody with the configured mass.
 */
using UnityEngine;

public class UnparentAndAddRigidbody : MonoBehaviour
{
	public float rigidbodyMass = 2f;

	public void DoThing()
	{
		base.transform.parent = null;
		base.gameObject.AddComponent<Rigidbody>().mass = rigidbodyMass;
	}
}
