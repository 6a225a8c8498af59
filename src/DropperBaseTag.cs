/*
 * A marker component whose Start and Update do nothing.
 */
using UnityEngine;

public class DropperBaseTag : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
