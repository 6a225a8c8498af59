/*
 * Marker component; its empty Start and Update do nothing themselves.
 */
using Landfall.Network;
using UnityEngine;

public class DeathDoorsTag : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
