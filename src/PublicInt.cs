/*
 * A component that stores one public integer.
 */
using UnityEngine;

public class PublicInt : MonoBehaviour
{
	public int publicInt;
}
