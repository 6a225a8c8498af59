/*
 * Empty server-side component with no state or behaviour.
 */
using UnityEngine;

public class ServerCommander : MonoBehaviour
{
}
