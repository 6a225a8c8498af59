/*
 * Holds one material reference, material1, with no behaviour.
 */
using UnityEngine;

public class MaterialHolder : MonoBehaviour
{
	public Material material1;
}
