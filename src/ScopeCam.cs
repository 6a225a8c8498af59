/*
 * Turns the scope camera on only when called for the local player, and turns it off whenever
 * TurnOff is called.
 */
using UnityEngine;

public class ScopeCam : MonoBehaviour
{
	private void Awake()
	{
		this.m_camera = base.GetComponent<Camera>();
	}

	public void TurnOn(Player player)
	{
		if (Player.localPlayer != player)
		{
			return;
		}
		this.m_camera.enabled = true;
	}

	public void TurnOff()
	{
		this.m_camera.enabled = false;
	}

	private Camera m_camera;
}
