/*
 * Gives the player a temporary movement-speed bonus for each hit they deal, scaled by the damage,
 * and takes each bonus back when its own timer runs out. Start subscribes AddStats to the player's
 * dealDamageAction. Each hit then records a StatsInstance, adds dmg * movementSpeedPerDMG to
 * movementSpeedAdd and shows a buff icon. Update counts every instance down and refreshes its
 * icon. While the player has control it also keeps a looping sound whose parameter follows
 * movementSpeedAdd, and it stops that sound once no instance remains. OnDestroy unsubscribes and
 * takes back every bonus still active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StatsInstance
{
	public float dmg;

	public float remainging = 3f;

	public BuffUIInstance uiObject;
}
public class Blessing_TemporaryStatsPerDMG : MonoBehaviour
{
	public float movementSpeedPerDMG;

	public List<StatsInstance> stats;

	public float duration = 5f;

	private Player player;

	private HasControl hasControl;

	private BuffStackHandler buffStack;
	private FMOD.Studio.EventInstance chaseActiveEventInstance;
	private bool chaseSoundIsPlaying = false;

	private void Start()
	{
		buffStack = base.transform.root.GetComponentInChildren<BuffStackHandler>();
		player = GetComponentInParent<Player>();
		hasControl = GetComponentInParent<HasControl>();
		player.m_playerDeath.dealDamageAction += AddStats;
	}

	public void AddStats(Vector3 hitPos, float dmg, float multiplier)
	{
		StatsInstance statsInstance = new StatsInstance();
		statsInstance.dmg = dmg;
		statsInstance.remainging = duration;
		// The label is the bonus as a percentage: dmg 20 with movementSpeedPerDMG 0.01 gives 20 *
		// 100 * 0.01 = 20, shown as "20%".
		statsInstance.uiObject = buffStack.AddBuff("SPEED", (dmg * 100f * movementSpeedPerDMG).ToString("F0") + "%", duration, duration);
		stats.Add(statsInstance);
		player.stats.movementSpeedAdd += dmg * movementSpeedPerDMG;
	}

	private void Update()
	{
		// Walks backwards so that Remove can delete the current entry without skipping the next
		// one.
		for (int num = stats.Count - 1; num >= 0; num--)
		{
			if (stats[num].uiObject != null && stats[num].uiObject.currentUIObject)
			{
				buffStack.UpdateBuff(stats[num].uiObject, "SPEED", (stats[num].dmg * 100f * movementSpeedPerDMG).ToString("F0") + "%", stats[num].remainging, duration);
				if (this.hasControl.hasControl) {
					// The sound instance is created once per run of bonuses; calling release right
					// after start lets FMOD free it when it stops, while the handle is still used
					// to set its parameter and to stop it.
					if (!chaseSoundIsPlaying) {
						chaseActiveEventInstance = FMODUnity.RuntimeManager.CreateInstance("{af2b4588-aafe-431b-83c0-49d9c61f2c87}");
						chaseActiveEventInstance.start();
						chaseActiveEventInstance.release();
						chaseSoundIsPlaying = true;
					}
					chaseActiveEventInstance.setParameterByName("Blessing_Chase_PlayerSpeed", player.stats.movementSpeedAdd);
				}
			}
			stats[num].remainging -= Time.deltaTime;
			// Only a negative remaining time expires an entry, so an entry at exactly zero lasts
			// one more frame.
			if (!(stats[num].remainging < 0f))
			{
				continue;
			}
			// Subtracts the same product that AddStats added, so movementSpeedAdd returns to its
			// earlier value as long as movementSpeedPerDMG has not changed in between.
			player.stats.movementSpeedAdd -= stats[num].dmg * movementSpeedPerDMG;
			Remove(stats[num]);
			if (stats.Count == 0 && chaseSoundIsPlaying) {
				chaseActiveEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				FMODUnity.RuntimeManager.PlayOneShot("{1fe7caab-22db-412e-88ff-e46bdff3b72f}");
				chaseSoundIsPlaying = false;
			}
		}
	}

	private void Remove(StatsInstance toRemove)
	{
		if (toRemove.uiObject != null && toRemove.uiObject.currentUIObject)
		{
			buffStack.RemoveBuff(toRemove.uiObject);
		}
		stats.Remove(toRemove);
	}

	private void OnDestroy()
	{
		if (player && player.m_playerDeath)
		{
			player.m_playerDeath.dealDamageAction -= AddStats;
		}
		for (int num = stats.Count - 1; num >= 0; num--)
		{
			player.stats.movementSpeedAdd -= stats[num].dmg * movementSpeedPerDMG;
			Remove(stats[num]);
		}
		chaseActiveEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}
}
