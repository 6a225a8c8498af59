/*
 * Hides this object when the parent Gun runs out of bullets and shows it again when reloading
 * finishes, by registering both callbacks with the gun at start.
 */
using UnityEngine;

public class EnableWhenCanShoot : MonoBehaviour
{
	private void Start()
	{
		Gun componentInParent = GetComponentInParent<Gun>();
		componentInParent.AddOutOfBulletsAction(DisableMe);
		componentInParent.AddDoneReloadingAction(EnableMe);
	}

	private void DisableMe()
	{
		base.gameObject.SetActive(value: false);
	}

	private void EnableMe()
	{
		base.gameObject.SetActive(value: true);
	}
}
