/*
 * Destroys the assigned object when DoDestroy is called, if one is set.
 */
using System;
using UnityEngine;

public class Destroy : MonoBehaviour
{
	public void DoDestroy()
	{
		if (this.objectToDestroy)
		{
			UnityEngine.Object.Destroy(this.objectToDestroy);
		}
	}

	public GameObject objectToDestroy;
}
