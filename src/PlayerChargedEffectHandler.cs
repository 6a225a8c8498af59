/*
 * Builds up zap charge on a player and shows it on Shapes discs. AddZapCharge adds charge, zaps at
 * 1 or more, and switches on the toggle objects. LateUpdate sweeps the active discs to a share of
 * a full circle and decays the charge. Once the charge is gone or the player is dead, LateUpdate
 * hides the toggle objects a single time.
 */
using Landfall.Network;
using Shapes;
using UnityEngine;
using UnityEngine.Events;

public class PlayerChargedEffectHandler : MonoBehaviour
{
	public PlayerChargeEffectInstance zapCharge;

	private Player player;

	private void Start()
	{
		player = GetComponentInParent<Player>();
	}

	private void LateUpdate()
	{
		if (zapCharge.chargeAmount > 0f && !player.m_playerDeath.dead)
		{
			for (int i = 0; i < zapCharge.discObjects.Length; i++)
			{
				if (zapCharge.discObjects[i].gameObject.activeInHierarchy)
				{
					// Example: charge 0.25 gives an arc of π/2, a quarter circle.
					zapCharge.discObjects[i].AngRadiansEnd = zapCharge.chargeAmount * Mathf.PI * 2f;
				}
			}
			// With decaySpeed 0.1, a charge of 1 drains in 10 seconds.
			zapCharge.chargeAmount -= zapCharge.decaySpeed * Time.deltaTime;
		}
		else if (zapCharge.isOn)
		{
			zapCharge.isOn = false;
			for (int j = 0; j < zapCharge.toggleObjects.Length; j++)
			{
				zapCharge.toggleObjects[j].SetActive(value: false);
			}
		}
	}

	public void AddZapCharge(float charge, TABGPlayerClient sender)
	{
		if (!player.m_playerDeath.dead)
		{
			zapCharge.chargeAmount += charge;
			if (zapCharge.chargeAmount >= 1f)
			{
				Zap(sender);
			}
			if (!zapCharge.isOn)
			{
				zapCharge.isOn = true;
				for (int i = 0; i < zapCharge.toggleObjects.Length; i++)
				{
					zapCharge.toggleObjects[i].SetActive(value: true);
				}
			}
			zapCharge.addChargeEvent.Invoke();
		}
	}

	private void Zap(TABGPlayerClient sender)
	{
		zapCharge.finishCargeEvent.Invoke();
		// Offline, damage always applies and sender is not read. Online, only the client whose
		// player sent the charge applies it.
		if (!PhotonServerConnector.IsNetworkMatch || sender.PlayerIndex == Player.localPlayer.GetComponent<NetworkPlayer>().Index)
		{
			// The damage is dmg divided by globalDmgMultiplier, pushed along the camera's backward
			// direction.
			player.m_playerDeath.TakeDamage(zapCharge.dmg / PlayerDeath.globalDmgMultiplier * -player.m_playerCamera.transform.forward, Vector3.zero, downDamage: false, null, shouldDamageTimer: false, dealSelfDamage: true, null, null, true, true, false);
		}
		if (zapCharge.torsoDownForce != 0f && (player.m_playerDeath.dead || player.m_playerDeath.isDown))
		{
			player.m_torso.rig.AddForce(Vector3.down * zapCharge.torsoDownForce, ForceMode.Impulse);
		}
		Object.Instantiate(zapCharge.chargeEffect, player.Torso.transform.position, Quaternion.identity).AddComponent<PublicGameObject>().publicGameObject = player.Torso.gameObject;
		// Because AddZapCharge sets isOn after this, the next LateUpdate sees zero charge and
		// hides the toggle objects.
		zapCharge.chargeAmount = 0f;
	}
}
