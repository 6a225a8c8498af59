/*
 * Empty marker component; Holding finds the right hand by it and uses that object's Rigidbody.
 */
using UnityEngine;

public class HandRight : MonoBehaviour
{

}
