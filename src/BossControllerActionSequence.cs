/*
 * Has only empty Start and Update methods, so it does nothing at runtime.
 */
using UnityEngine;

public class BossControllerActionSequence : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
