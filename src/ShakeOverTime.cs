/*
 * Feeds shake into the local player's WobbleShake for the length of an AnimationCurve, scaling a
 * jittered shake vector by the curve each frame. Start finds the WobbleShake and plays at once
 * when auto is set. Play does the same on demand, but only after Start has found it. In world mode
 * the push runs along this object's forward with the shake's magnitude; otherwise the vector is
 * passed as is.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShakeOverTime : MonoBehaviour
{
	public AnimationCurve curve;
	public Vector3 shake;
	public Vector3 additionalRandom;

	[HideInInspector]
	public WobbleShake wobbleShake;
	public float friction = 0.8f;
	public float rangeMultiplier = 1f;
	public bool world;
	public bool auto;

	private void Start()
	{
		if (!Player.localPlayer)
		{
			return;
		}

		wobbleShake = Player.localPlayer.GetComponentInChildren<WobbleShake>();
		if (wobbleShake && auto)
		{
			StartCoroutine(PlayShake());
		}
	}

	public void Play()
	{
		if (wobbleShake)
		{
			StartCoroutine(PlayShake());
		}
	}

	IEnumerator PlayShake()
	{
		float t = 0;
		// The duration is the time of the curve's last key.
		while (t < curve.keys[curve.keys.Length - 1].time)
		{
			DoShake(curve.Evaluate(t));
			// Scaled delta time means the shake follows Time.timeScale.
			t += Time.deltaTime;
			yield return null;
		}
	}

	void DoShake(float multiplire)
	{
		// Sources more than 450 units from the local torso add nothing.
		if (Player.localPlayer && Vector3.Distance(transform.position, Player.localPlayer.m_torso.transform.position) > 450f)
		{
			return;
		}

		if (wobbleShake)
		{
			// Each axis gets fresh jitter, e.g. shake.x 1 with additionalRandom.x 0.5 gives an x
			// between 0.5 and 1.5.
			Vector3 shakeFinal = new Vector3(shake.x + Random.Range(-additionalRandom.x, additionalRandom.x), shake.y + Random.Range(-additionalRandom.y, additionalRandom.y), shake.z + Random.Range(-additionalRandom.z, additionalRandom.z));
			if (world)
			{
				wobbleShake.AddShakeWorld(transform.forward * multiplire * shakeFinal.magnitude, friction, transform.position, rangeMultiplier);
			}
			else
			{
				wobbleShake.AddShake(shakeFinal * multiplire, friction, transform.position, rangeMultiplier);
			}
		}
	}
}
