/*
 * Looks up the local player's WobbleShake and the parent Car at start. The shake stays null
 * without a local player. Its update and collision handlers are empty.
 */
using UnityEngine;

public class ScreenShakeByCollision : MonoBehaviour
{
	private WobbleShake shake;

	private Car car;

	public float multiplier = 1f;

	private void Start()
	{
		if (Player.localPlayer)
		{
			shake = Player.localPlayer.GetComponentInChildren<WobbleShake>();
		}
		car = GetComponentInParent<Car>();
	}

	private void Update()
	{
	}

	private void OnCollisionEnter(Collision collision)
	{
	}

	private void Collide(Collision collision)
	{
	}
}
