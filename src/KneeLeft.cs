/*
 * Empty component: declares no fields or methods of its own.
 */
using UnityEngine;

public class KneeLeft : MonoBehaviour
{
}
