/*
 * Outdoor ambience tag whose FMOD value is the integer of its AmbienceZone_Outdoor entry. The
 * inherited isIndoor flag, not this class, chooses the list.
 */
using UnityEngine;

namespace Sonigon
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "SoundTagAmb_Outdoor_", menuName = "Sonigon/SoundTagAmb_Outdoor", order = 5)]
    public class SoundTagAmbOutdoor : SoundTagAmbBase
    {
        public AmbienceZone_Outdoor ambienceZone;

        public override int GetIntParameterValue()
        {
            return (int)ambienceZone;
        }
    }
}
