/*
 * Receives hits on one part and routes them. The damage is scaled, then forwarded to the root's
 * PlayerDeath if there is one, else to sendDamageTo, else subtracted from CurrentHealth here. In a
 * network match with a callback registered by NetworkInit, the new health is reported through that
 * callback instead of raising local events. NetworkDamage then applies the resulting health and
 * handles death. AssignNewHealth and RefillHP restore health and clear dead.
 */
using System;
using Landfall.Network;
using UnityEngine;
using UnityEngine.Events;

public class Damagable : MonoBehaviour
{
	public float CurrentHealth { get; private set; }

	private void Start()
	{
		this.rig = base.GetComponent<Rigidbody>();
		this.CurrentHealth = this.health;
		this.playerDeath = base.transform.root.GetComponent<PlayerDeath>();
	}

	public void TakeDamage(Vector3 damage, Vector3 hitPoint, bool sendDamageForward = true, ForceWrapper wrapper = null, NetworkOwner netOwner = null, bool selfDamage = false, bool melee = false)
	{
		if (damage.magnitude == 0f)
		{
			return;
		}
		// Melee hits skip multiplier, so only armorFactor scales them: a hit of magnitude 10 with
		// multiplier 2 and armorFactor 0.5 becomes 10 when ranged and 5 when melee.
		if (!melee)
		{
			damage *= this.multiplier * this.armorFactor;
		}
		else
		{
			damage *= this.armorFactor;
		}
		Debug.Log("HIT:" + base.gameObject.name.ToString() + " DAMAGE:" + (damage.magnitude * 0.65).ToString());
		if (this.damageAction != null && melee && base.transform.GetComponent<Head>())
		{
			this.damageAction();
		}
		if (this.playerDeath)
		{
			this.playerDeath.TakeDamage(damage, hitPoint, false, this.rig, false, selfDamage, wrapper, (netOwner == null) ? null : netOwner.InternalOwner, true, true, false);
			return;
		}
		if (this.sendDamageTo)
		{
			this.sendDamageTo.TakeDamage(damage, hitPoint, true, wrapper, netOwner, false, false);
			return;
		}
		if (!this.dead)
		{
			this.CurrentHealth -= damage.magnitude;
		}
		// This branch returns before damageEvent and the death check, so in a network match death
		// comes only through NetworkDamage.
		if (PhotonServerConnector.IsNetworkMatch && this.m_OnDamageAction != null)
		{
			this.m_OnDamageAction(this.m_CarIndex, this.m_PartIndex, this.CurrentHealth);
			return;
		}
		if (this.damageEvent != null)
		{
			this.damageEvent.Invoke();
		}
		// Death here needs health strictly below zero, but NetworkDamage also counts exactly zero.
		if (this.CurrentHealth < 0f && !this.dead)
		{
			this.dead = true;
			this.outOfLiveEvent.Invoke();
		}
	}

	public void AssignNewHealth(int newHealth)
	{
		this.CurrentHealth = (float)newHealth;
		this.dead = false;
	}

	public void RefillHP()
	{
		this.CurrentHealth = this.health;
		this.dead = false;
	}

	/// <summary>
	/// Must run before network hits arrive, because TakeDamage reports through the callback stored
	/// here.
	/// </summary>
	public void NetworkInit(byte carPartIndex, float carPartHealth, int carIndex, Action<int, byte, float> onDamage)
	{
		this.CurrentHealth = carPartHealth;
		this.m_PartIndex = carPartIndex;
		this.m_CarIndex = carIndex;
		this.m_OnDamageAction = onDamage;
	}

	public void NetworkDamage(float newHealth)
	{
		this.CurrentHealth = newHealth;
		if (this.CurrentHealth <= 0f && !this.dead)
		{
			this.dead = true;
			this.outOfLiveEvent.Invoke();
		}
	}

	public void DestroyObject()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public float multiplier = 1f;

	public float health = 100f;

	public bool isMainDamagableOnBody;

	public float armorFactor = 1f;

	public bool reduceKnockback = true;

	public bool highExplosive;

	[HideInInspector]
	public PlayerDeath playerDeath;

	public UnityEvent outOfLiveEvent;

	public UnityEvent damageEvent;

	public Action damageAction;

	public Action<Vector3, Vector3> damageActionWithInfo;

	[HideInInspector]
	public bool dead;

	private Rigidbody rig;

	public Damagable sendDamageTo;

	private Action<int, byte, float> m_OnDamageAction;

	private byte m_PartIndex;

	private int m_CarIndex;
}
