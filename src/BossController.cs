/*
 * Spawns a boss from a player prefab and makes it a non-friendly dummy with no control. It is
 * scaled, given extra stats, eye and body materials and gear, plus an optional health bar. The
 * phases below it then run in child order, and deathEvent fires when the boss dies. Update keeps
 * the health bar above the boss's head, facing from the camera, and hides it once the boss is
 * dead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BossController : MonoBehaviour
{
	public float scaleMultiplier = 1f;

	public Player playerPrefab;

	public Gear[] gear;

	public Material eyeMat;

	public Material bodyMat;

	public CharacterStatMods stats;

	[HideInInspector]
	public Player bossUnit;

	private CharacterGearHandler gearHandler;

	public HealthBar healthBar;

	public UnityEvent deathEvent;

	private BossControllerActionPhase[] phases;

	public void StartBoss(Vector3 pos, Vector3 spawnDir)
	{
		bossUnit = UnityEngine.Object.Instantiate(playerPrefab, pos, Quaternion.LookRotation(spawnDir)).GetComponent<Player>();
		bossUnit.GetComponent<HasControl>().hasControl = false;
		bossUnit.GetComponent<HasControl>().hasVisualControl = false;
		bossUnit.GetComponent<HasControl>().isDummy = true;
		bossUnit.Initialize(false);
		bossUnit.GetComponent<Player>().isFriendly = false;
		bossUnit.gameObject.SetActive(value: false);
		bossUnit.transform.localScale *= scaleMultiplier;
		bossUnit.gameObject.SetActive(value: true);
		bossUnit.stats += stats;
		MeshRenderer[] componentsInChildren = bossUnit.GetComponentInChildren<Eyes>().GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].sharedMaterial = eyeMat;
		}
		bossUnit.transform.Find("Body/Model/TabsUnit").GetComponent<SkinnedMeshRenderer>().sharedMaterial = bodyMat;
		gearHandler = bossUnit.GetComponent<CharacterGearHandler>();
		for (int j = 0; j < gear.Length; j++)
		{
			gearHandler.AttachGear(gear[j]);
		}
		if (healthBar)
		{
			// The field is replaced by the new instance, so a later StartBoss would copy this
			// instance instead of the prefab.
			healthBar = UnityEngine.Object.Instantiate(healthBar);
			healthBar.data = bossUnit.m_playerDeath;
			// The bar scales with the health multiplier, clamped at 0.3: a multiplier of 10 gives
			// 0.5, while 2 would give 0.1 and is raised to 0.3.
			healthBar.transform.localScale *= Mathf.Clamp(stats.healthMultiplier / 20f, 0.3f, 100f);
		}
		StartCoroutine(DoBossSequence());
		PlayerDeath playerDeath = bossUnit.m_playerDeath;
		playerDeath.DieAction = (Action)Delegate.Combine(playerDeath.DieAction, new Action(DieEvent));
	}

	private void DieEvent()
	{
		deathEvent.Invoke();
	}

	private IEnumerator DoBossSequence()
	{
		phases = GetComponentsInChildren<BossControllerActionPhase>();
		for (int i = 0; i < phases.Length; i++)
		{
			// Waits for one pass of that phase's DoActions enumerator before going to the next
			// phase.
			yield return phases[i].DoActions();
		}
		SequenceOver();
	}

	private void SequenceOver()
	{
	}

	private void Update()
	{
		if (!bossUnit)
        {
			return;
        }
		if (!bossUnit.m_playerDeath)
        {
			return;
        }
		if (!Player.localPlayer)
        {
			return;
        }
		if (bossUnit.m_playerDeath.dead)
		{
			if (healthBar)
			{
				healthBar.gameObject.SetActive(value: false);
			}
		}
		else if (healthBar)
		{
			// The bar sits 3 units above the head, times its own scale, so a larger bar sits
			// higher.
			healthBar.transform.position = bossUnit.m_head.transform.position + Vector3.up * 3f * healthBar.transform.localScale.x;
			// The bar's forward points from the camera toward the bar.
			healthBar.transform.rotation = Quaternion.LookRotation(-(Player.localPlayer.m_playerCamera.transform.position - healthBar.transform.position));
		}
	}
}
