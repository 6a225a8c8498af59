/*
 * Shakes this object around its starting local position, using Perlin noise on the chosen axes. It
 * uses unscaled time, so the shake continues while the game is paused. Each axis has its own
 * random seed, so the axes move independently.
 */
using System;
using UnityEngine;

public class Rumble : MonoBehaviour
{
	private void Start()
	{
		this.startPos = base.transform.localPosition;
		this.seed1 = UnityEngine.Random.Range(1f, 10000f);
		this.seed2 = UnityEngine.Random.Range(1f, 10000f);
		this.seed3 = UnityEngine.Random.Range(1f, 10000f);
	}

	private void Update()
	{
		if (this.x)
		{
			// PerlinNoise returns roughly 0 to 1, and subtracting 0.5 centres it on zero.
			this.rumble.x = Mathf.PerlinNoise(Time.unscaledTime * this.speed + this.seed1, Time.unscaledTime * this.speed + this.seed1) - 0.5f;
		}
		if (this.y)
		{
			this.rumble.y = Mathf.PerlinNoise(Time.unscaledTime * this.speed + this.seed2, Time.unscaledTime * this.speed + this.seed2) - 0.5f;
		}
		if (this.z)
		{
			this.rumble.z = Mathf.PerlinNoise(Time.unscaledTime * this.speed + this.seed3, Time.unscaledTime * this.speed + this.seed3) - 0.5f;
		}
		// The offset per axis reaches at most about amount × 0.025. An axis whose flag is off
		// keeps its last value.
		base.transform.localPosition = this.startPos + this.rumble * this.amount * 0.05f;
	}

	public float speed = 1f;

	public bool x;

	public bool y;

	public bool z;

	private Vector3 startPos;

	private Vector3 rumble;

	public float amount;

	private float seed1;

	private float seed2;

	private float seed3;
}
