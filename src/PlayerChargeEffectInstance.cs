/*
 * Holds the serializable settings and runtime state of one charge effect, edited in the Inspector
 * and driven by PlayerChargedEffectHandler.
 */
using Shapes;
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class PlayerChargeEffectInstance
{
	/// <summary>
	/// Reaching 1 triggers a zap; the amount decays over time.
	/// </summary>
	public float chargeAmount;

	public string chargeEffectName = "";

	public float dmg = 25f;

	public float decaySpeed = 0.1f;

	public float torsoDownForce;

	public GameObject chargeEffect;

	public UnityEvent addChargeEvent;

	public UnityEvent finishCargeEvent;

	[HideInInspector]
	public bool isOn;

	public GameObject[] toggleObjects;

	public Disc[] discObjects;
}
