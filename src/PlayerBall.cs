/*
 * Declares a MonoBehaviour whose Start and Update have empty bodies.
 */
using UnityEngine;

public class PlayerBall : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
