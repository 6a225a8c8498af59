/*
 * Empty MonoBehaviour that adds no behaviour to its GameObject.
 */
using UnityEngine;
using FMODUnity;


namespace Sonigon
{
    public class SonigonToggleWipSounds : MonoBehaviour
    {
    }
}
