/*
 * Indoor reverb tag whose snapshot value is the integer of its ReverbZone_Inside entry. The
 * inherited isIndoor flag, not this class, chooses the list.
 */
using UnityEngine;

namespace Sonigon
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "SoundTagReverb_Indoor_", menuName = "Sonigon/SoundTagReverb_Indoor", order = 5)]
    public class SoundTagReverbIndoor : SoundTagReverbBase
    {
        [SerializeField]
        private ReverbZone_Inside reverbType;

        public override int GetIntParameterValue()
        {
            return (int)reverbType;
        }
    }
}
