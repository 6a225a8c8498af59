/*
 * Timer for a repeating effect. Each call adds the frame time to counter and subtracts it from
 * duration. When counter exceeds tickRate, counter resets and tickAction runs.
 * FixedUpdateStatusEffect does the same with the fixed step.
 */
using System;
using Landfall.Network;
using UnityEngine;

[Serializable]
public class StatusEffect
{
	public float duration = 2f;

	public float amount = 10f;

	public float tickRate = 0.3f;

	private float counter;

	public Color effectColor = Color.black;

	public TABGPlayerClient sender;

	public PlayerEffectType effectType;

	public bool lethal;

	public float audioMultiplier = 1f;

	public void UpdateStatusEffect(Action tickAction = null)
	{
		counter += Time.deltaTime;
		duration -= Time.deltaTime;
		// The test is strictly greater, and resetting to 0 drops any overshoot. With tickRate 0.25
		// and 0.1 s frames, the tick comes on the third frame at 0.3.
		if (counter > tickRate)
		{
			counter = 0f;
			tickAction?.Invoke();
		}
	}

	public void FixedUpdateStatusEffect(Action tickAction = null)
	{
		counter += Time.fixedDeltaTime;
		duration -= Time.fixedDeltaTime;
		if (counter > tickRate)
		{
			counter = 0f;
			tickAction?.Invoke();
		}
	}
}
