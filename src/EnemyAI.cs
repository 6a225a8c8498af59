/*
 * Chases target by steering an InputHandler at full sprint. It aims at the target plus a random
 * sideways offset that is rolled again every 1 to 4 seconds and scales with distance, so the path
 * narrows as it closes in. Within 0.7 units it deals a 15-unit hit toward the target through the
 * target's PlayerDeath, at most once every 0.3 seconds.
 */
using System;
using Landfall.Network;
using UnityEngine;

public class EnemyAI : MonoBehaviour
{
	private void Start()
	{
		this.input = base.GetComponent<InputHandler>();
		this.hip = base.GetComponentInChildren<Hip>().transform;
		this.death = this.target.root.GetComponent<PlayerDeath>();
	}

	private void Update()
	{
		this.counter2 -= Time.deltaTime;
		if (this.counter2 < 0f)
		{
			this.counter2 = UnityEngine.Random.Range(1f, 4f);
			this.randomOffset = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
		}
		float distance = Vector3.Distance(this.target.position, this.hip.position);
		// At 10 units away, an offset of (1,0,0) shifts the aim point by 7 units; at 1 unit away,
		// only by 0.7.
		this.input.inputMovementDirection = (this.target.position + this.randomOffset * distance * 0.7f - this.hip.position).normalized;
		this.rotationTarget.rotation = Quaternion.LookRotation(this.input.inputMovementDirection);
		this.input.isSpringting = true;
		this.counter += Time.deltaTime;
		if (distance < 0.7f && this.counter > 0.3f)
		{
			this.death.TakeDamage(15f * (this.target.position - this.hip.position).normalized, Vector3.zero, false, null, false, false, null, null, true, true, false);
			this.counter = 0f;
		}
	}

	private InputHandler input;

	public Transform target;

	public Transform rotationTarget;

	private Transform hip;

	public Vector3 randomOffset;

	private PlayerDeath death;

	private float counter;

	private float counter2 = 1f;
}
