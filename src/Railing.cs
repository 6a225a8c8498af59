/*
 * A component whose Start and Update are both empty.
 */
using UnityEngine;

public class Railing : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
