/*
 * Holds one inspector flag. Its Start and Update are empty.
 */
using UnityEngine;

public class RemoveMouse : MonoBehaviour
{
	public bool always;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
