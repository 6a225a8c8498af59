/*
 * Empty internal component with no fields or behaviour of its own.
 */
using UnityEngine;

internal class MapObject : MonoBehaviour
{
}
