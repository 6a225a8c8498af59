/*
 * On Awake, moves the spawn rotation off the root and onto the mouse-look child and the Body
 * child. The root is left at identity while both children face the spawn direction.
 */
using TABG;
using UnityEngine;

public class PlayerSpawnRotationFixer : MonoBehaviour
{
	private void Awake()
	{
		Quaternion rotation = base.transform.root.rotation;
		base.transform.root.rotation = Quaternion.identity;
		base.transform.root.GetComponentInChildren<RotateByMouseInput>().transform.rotation = rotation;
		base.transform.root.Find("Body").transform.rotation = rotation;
	}
}
