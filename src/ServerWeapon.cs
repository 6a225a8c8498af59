/*
 * Empty server-side weapon component with no fields or behaviour.
 */
using UnityEngine;

public class ServerWeapon : MonoBehaviour
{

}
