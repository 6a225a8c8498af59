/*
 * An empty component with no members, so it does nothing.
 */
using UnityEngine;

public class SelectSnapShot : MonoBehaviour
{
}
