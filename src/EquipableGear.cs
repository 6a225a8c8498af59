/*
 * Component that holds an inspector-set damageFactor and has no behaviour of its own.
 */
using UnityEngine;

public class EquipableGear : MonoBehaviour
{
	public float damageFactor;
}
