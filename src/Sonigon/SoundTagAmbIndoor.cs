/*
 * Indoor ambience tag whose FMOD value is the integer of its AmbienceZone_Indoor entry. The
 * inherited isIndoor flag, not this class, chooses the list.
 */
using UnityEngine;

namespace Sonigon
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "SoundTagAmb_Indoor_", menuName = "Sonigon/SoundTagAmb_Indoor", order = 5)]
    public class SoundTagAmbIndoor : SoundTagAmbBase
    {
        public AmbienceZone_Indoor ambienceZone;

        public override int GetIntParameterValue()
        {
            return (int)ambienceZone;
        }
    }
}
