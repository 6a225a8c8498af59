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
		if (player)
		{
			player.ChangeStats(tmpStats, add: true);
		}
		statsAreOn = true;
		// Restarts the timer on every call; stats are added again each time, so repeated calls
		// stack the mods while only one removal runs at expiry.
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
