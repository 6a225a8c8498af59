/*
 * Keeps a child canvas showing the parent player's name and health, hides it once that player is
 * dead, and destroys itself when the player is gone.
 */
using Landfall.Network;
using TMPro;
using UnityEngine;

public class E_Knowledge : MonoBehaviour
{
	public TextMeshProUGUI hpText;

	public TextMeshProUGUI nameText;

	public TextMeshProUGUI levelText;

	private PlayerDeath dth;

	private Player pl;

	private Canvas canvas;

	private void Start()
	{
		canvas = GetComponentInChildren<Canvas>();
		dth = GetComponentInParent<PlayerDeath>();
		pl = GetComponentInParent<Player>();
		NetworkPlayer component = pl.GetComponent<NetworkPlayer>();
		if (component)
		{
			nameText.text = component.m_Player.PlayerName;
		}
		else
		{
			nameText.text = "Enemy";
		}
	}

	private void LateUpdate()
	{
		if (dth)
		{
			// Health is scaled by the stats multiplier: with health 50 and Health() returning 1.2,
			// the text reads "60 / 120".
			hpText.text = (dth.health * pl.stats.Health()).ToString("F0") + " / " + (100f * pl.stats.Health()).ToString("F0");
		}
		if (dth.dead)
		{
			canvas.enabled = false;
		}
		if (pl == null)
		{
			Object.Destroy(base.gameObject);
		}
	}
}
