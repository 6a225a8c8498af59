/*
 * Declares a component whose Start body is empty, so it has no behaviour.
 */
using UnityEngine;

public class WeaponAimFixer : MonoBehaviour
{
	void Start () 
  {
    }
}
