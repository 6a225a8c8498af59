/*
 * Ambience tag base: IsIndoor picks the manager's indoor or outdoor list, and subclasses supply
 * the FMOD integer.
 */
using UnityEngine;

namespace Sonigon
{
    public abstract class SoundTagAmbBase : SoundTagBase, ISoundDataParameterInt
    {
        [SerializeField]
        private bool isIndoor;

        public bool IsIndoor
        {
            get { return isIndoor; }
        }

        public abstract int GetIntParameterValue();
    }
}
