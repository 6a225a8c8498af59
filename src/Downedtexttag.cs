/*
 * Marker component; its empty Start and Update do nothing themselves.
 */
using UnityEngine;

public class Downedtexttag : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
