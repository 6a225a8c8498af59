/*
 * Declares no members, so adding it only marks a GameObject.
 */
using UnityEngine;

public class WADefault : MonoBehaviour
{
}
