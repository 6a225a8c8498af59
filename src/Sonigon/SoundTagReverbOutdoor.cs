/*
 * Outdoor reverb tag whose snapshot value is the integer of its ReverbZone_Outside entry. The
 * inherited isIndoor flag, not this class, chooses the list.
 */
using UnityEngine;

namespace Sonigon
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "SoundTagReverb_Outdoor_", menuName = "Sonigon/SoundTagReverb_Outdoor", order = 5)]
    public class SoundTagReverbOutdoor : SoundTagReverbBase
    {
        [SerializeField]
        private ReverbZone_Outside reverbType;

        public override int GetIntParameterValue()
        {
            return (int)reverbType;
        }
    }
}
