/*
 * Points playerRoot at the local player in Start, replacing any assigned value; Update and
 * MovePlayer are empty.
 */
using UnityEngine;
using TABG;
using Landfall.Network;

public class PoofGrenade : MonoBehaviour
{
	public Transform playerRoot;

	public ParticleSystem[] poofParts;

	private void Start()
	{
		playerRoot = Player.localPlayer.transform;
	}

	private void Update()
	{
	}

	public void MovePlayer()
	{
	}
}
