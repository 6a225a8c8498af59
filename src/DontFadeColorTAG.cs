/*
 * Empty marker component with no data, so only its presence on an object can matter.
 */
using UnityEngine;

public class DontFadeColorTAG : MonoBehaviour
{
}
