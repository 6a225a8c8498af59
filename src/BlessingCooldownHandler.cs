using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared gate for a player's triggered blessings: blessings of one type ("Offensive",
/// "Defensive", ...) share one cooldown, so a single trigger fires only the first registered
/// blessing of that type that asks.
/// </summary>
public class BlessingCooldownHandler : MonoBehaviour
{
	private List<Curse> blessings = new List<Curse>();

	private Dictionary<string, float> readyTimes = new Dictionary<string, float>();

	public void AddBlessing(Curse blessing)
	{
		if (!blessings.Contains(blessing))
		{
			blessings.Add(blessing);
		}
	}

	public bool TryDoBlessing(Curse blessing, string type, float cooldown)
	{
		if (!blessings.Contains(blessing))
		{
			return false;
		}
		if (readyTimes.TryGetValue(type, out float readyTime) && Time.time < readyTime)
		{
			return false;
		}
		readyTimes[type] = Time.time + cooldown;
		return true;
	}
}
