/*
 * Player of FMOD programmer sounds for the catchphrase voice lines; CatchphraseSoundManager holds
 * a reference to it.
 */
using UnityEngine;

namespace Sonigon
{
    public class ProgrammerSoundPlayer : MonoBehaviour
    {
    }
}
