/*
 * Marker component; its empty Start and Update do nothing themselves.
 */
using UnityEngine;

public class DopplerBaseTag : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
