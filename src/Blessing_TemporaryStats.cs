using UnityEngine;

public class Blessing_TemporaryStats : MonoBehaviour
{
	public CharacterStatMods tmpStats;

	public float duration = 5f;

	private Player player;

	private bool statsAreOn;

	private float counter;

	private void Awake()
	{
		player = GetComponentInParent<Player>();
	}

	public void AddStats()
	{
		if (player && !statsAreOn)
		{
			player.ChangeStats(tmpStats, add: true);
		}
		statsAreOn = true;
		// Restarts the timer on every call; a call while the stats are on adds nothing more, so
		// the one removal at expiry takes them all back.
		counter = duration;
	}

	private void Update()
	{
		if (statsAreOn)
		{
			counter -= Time.deltaTime;
			if (counter < 0f)
			{
				if (player)
				{
					player.ChangeStats(tmpStats, add: false);
				}
				statsAreOn = false;
			}
		}
	}

	private void OnDestroy()
	{
		// Takes the mods back off only if the timer has not already done so, so a destroyed
		// blessing never removes them twice.
		if (player && statsAreOn)
		{
			player.ChangeStats(tmpStats, add: false);
		}
		statsAreOn = false;
	}
}
