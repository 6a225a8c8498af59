/*
 * Moves a particle system to the first contact point of each collision with an object under a
 * different root, faces it along the contact normal and plays it, at most once every 0.1 seconds.
 */
using UnityEngine;

public class CollisionParticle : MonoBehaviour
{
	private void Update()
	{
		this.counter += Time.deltaTime;
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (collision.transform.root == base.transform.root)
		{
			return;
		}
		if (this.counter < 0.1f)
		{
			return;
		}
		this.counter = 0f;
		this.part.transform.position = collision.contacts[0].point;
		this.part.transform.rotation = Quaternion.LookRotation(collision.contacts[0].normal);
		this.part.Play();
	}

	public ParticleSystem part;

	private float counter;
}
