/*
 * Routes player effects to the handler components on the same object, which Start caches. The Call
 * methods, in a network match with networked true, hand the effect to the registered network
 * action. Otherwise they apply it directly with a null sender. The Do methods switch on the effect
 * type and forward to the matching handler.
 */
using Landfall.Network;
using System;
using UnityEngine;

public class PlayerEffects : MonoBehaviour
{
	private PlayerMovementSlowHandler movementSlowHandler;

	private PlayerDamageOverTimeHandler dotHandler;

	private PlayerChargedEffectHandler chargeHandler;

	private PlayerHoverEffect hover;

	private PlayerPullEffect pullEffect;

	private Player player;

    /// <summary>
    /// Only one action is held; each AddEffectNetworkAction call replaces it.
    /// </summary>
    private Action<PlayerEffectType, float, float> m_NetworkEffectAction;

	private Action<PlayerEffectType, Vector3> m_NetworkEffectActionVector3;

    private void Start()
	{
		pullEffect = GetComponent<PlayerPullEffect>();
		player = GetComponentInParent<Player>();
		movementSlowHandler = GetComponent<PlayerMovementSlowHandler>();
		dotHandler = GetComponent<PlayerDamageOverTimeHandler>();
		chargeHandler = GetComponent<PlayerChargedEffectHandler>();
		hover = GetComponent<PlayerHoverEffect>();
	}

	private void Update()
	{
	}

	public void AddEffectNetworkAction(Action<PlayerEffectType, float, float> a)
	{
		m_NetworkEffectAction = a;
	}

	public void AddEffectNetworkActionVector3(Action<PlayerEffectType, Vector3> a)
	{
		m_NetworkEffectActionVector3 = a;
	}

	/// <summary>
	/// Effect types not listed here are ignored.
	/// </summary>
	public void DoNetworkedMiscEffect(PlayerEffectType effectID, float amount, float duration, TABGPlayerClient sender)
	{
		switch (effectID)
		{
		case PlayerEffectType.MovementSlow:
			AddSlow(amount, duration, sender);
			break;
		case PlayerEffectType.Fire:
			AddFire(amount, duration, sender);
			break;
		case PlayerEffectType.Storm:
			AddStorm(amount, sender);
			break;
		case PlayerEffectType.Poison:
			AddPoison(amount, duration, sender);
			break;
		case PlayerEffectType.AssassinPoison:
			AddAssassinPoison(amount, duration, sender);
			break;
		case PlayerEffectType.Hover:
			AddHover(amount, duration, sender);
			break;
		}
	}

	public void DoNetworkedMiscEffectVector3(PlayerEffectType effectID, Vector3 vector3, TABGPlayerClient sender)
	{
		if (effectID == PlayerEffectType.PullPlayer)
		{
			AddPull(vector3, sender);
		}
	}

	public void CallNetworkedMiscEffect(PlayerEffectType effectID, float amount, float duration, bool networked = true)
	{
		// Both operands are plain bools, so the non-short-circuit & behaves like && here.
		if (PhotonServerConnector.IsNetworkMatch & networked)
		{
			// If no action is registered, a network match applies nothing, not even locally.
			m_NetworkEffectAction?.Invoke(effectID, amount, duration);
		}
		else
		{
			DoNetworkedMiscEffect(effectID, amount, duration, null);
		}
	}

	public void CallNetworkedMiscEffect(PlayerEffectType effectID, Vector3 vector3, bool networked = true)
	{
		if (PhotonServerConnector.IsNetworkMatch & networked)
		{
			m_NetworkEffectActionVector3?.Invoke(effectID, vector3);
		}
		else
		{
			DoNetworkedMiscEffectVector3(effectID, vector3, null);
		}
	}

	public void AddSlow(float amount, float duration, TABGPlayerClient sender)
	{
		movementSlowHandler.AddSlow(amount, duration, sender);
	}

	public void AddFire(float damage, float duration, TABGPlayerClient sender)
	{
		dotHandler.AddDot(damage, duration, sender, PlayerEffectType.Fire);
	}

	public void AddStorm(float amount, TABGPlayerClient sender)
	{
		chargeHandler.AddZapCharge(amount, sender);
	}

	public void AddPoison(float damage, float duration, TABGPlayerClient sender)
	{
		dotHandler.AddDot(damage, duration, sender, PlayerEffectType.Poison);
	}

	public void AddAssassinPoison(float damage, float duration, TABGPlayerClient sender)
	{
		dotHandler.AddDot(damage, duration, sender, PlayerEffectType.AssassinPoison);
	}

	public void AddHover(float amount, float duration, TABGPlayerClient sender)
	{
		// Only the duration reaches the hover handler, and it replaces any remaining hover time
		// rather than adding to it.
		hover.AddHover(duration);
	}

	public void AddPull(Vector3 pull, TABGPlayerClient sender)
	{
		pullEffect.AddPull(pull);
	}
}
