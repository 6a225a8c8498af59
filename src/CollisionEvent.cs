/*
 * Fires collisionEvent on the first collision that comes after minWaitTime has counted down to
 * zero; after that, done stays set and every later collision is ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class CollisionEvent : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		if (this.minWaitTime > 0f)
		{
			this.minWaitTime -= Time.deltaTime;
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (this.done)
		{
			return;
		}
		if (this.minWaitTime > 0f)
		{
			return;
		}
		this.done = true;
		this.collisionEvent.Invoke();
	}

	public UnityEvent collisionEvent;

	public float minWaitTime;

	private bool done;
}
