/*
 * At start, switches the local player's time mode using the given transition over
 * m_slowDownDuration seconds. It also hooks each held gun's shoot event, so every shot during the
 * end screen adds m_shootForce through this object's PhysicsScaler.
 */
using UnityEngine;
using UnityEngine.Events;

public class EndGameScreen : MonoBehaviour
{
	private TimeHandler m_timeHandler;

	public TimeHandler.TimeTransition m_timeTransition;

	public float m_slowDownDuration = 3f;

	public float m_shootForce = 1f;

	private PhysicsScaler m_scaler;

	private WeaponHandler m_wHandler;

	private void Start()
	{
		m_scaler = GetComponent<PhysicsScaler>();
		m_timeHandler = Player.localPlayer.GetComponent<TimeHandler>();
		m_timeHandler.ChangeTimeMode(m_timeTransition, m_slowDownDuration);
		m_wHandler = Player.localPlayer.GetComponent<WeaponHandler>();
		if (m_wHandler.rightWeapon)
		{
			Gun component = m_wHandler.rightWeapon.GetComponent<Gun>();
			if (component)
			{
				component.shootEvent.AddListener(WinShooting);
			}
		}
		// Each hand is checked separately, so an empty right hand still lets the left gun be
		// hooked.
		if (!m_wHandler.leftWeapon)
		{
			return;
		}
		Gun component2 = m_wHandler.leftWeapon.GetComponent<Gun>();
		if (component2)
		{
			component2.shootEvent.AddListener(WinShooting);
		}
	}

	public void WinShooting()
	{
		m_scaler.AddForce(m_shootForce);
	}
}
