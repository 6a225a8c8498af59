/*
 * Empty marker component; Holding finds the left hand by it and uses that object's Rigidbody.
 */
using UnityEngine;

public class HandLeft : MonoBehaviour
{

}
