/*
 * Reverb tag base: IsIndoor picks the manager's reverb list, SoundReflectionData feeds
 * GlobalReflectionType, and subclasses supply the snapshot integer.
 */
using UnityEngine;

namespace Sonigon
{
    public abstract class SoundTagReverbBase : SoundTagBase, ISoundDataParameterInt
    {
        [SerializeField]
        private SoundReflectionData soundReflectionData;

        [SerializeField]
        private bool isIndoor;

        public SoundReflectionData SoundReflectionData
        {
            get { return soundReflectionData; }
        }

        public bool IsIndoor
        {
            get { return isIndoor; }
        }

        public abstract int GetIntParameterValue();
    }
}
