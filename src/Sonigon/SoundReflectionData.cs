/*
 * Asset holding the reflection type of a reverb area. The area manager sends it, plus one, as the
 * global FMOD GlobalReflectionType parameter.
 */
using UnityEngine;

namespace Sonigon
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "SoundReflectionData_", menuName = "Sonigon/SoundReflectionData", order = 5)]
    public class SoundReflectionData : ScriptableObject, ISoundDataParameterInt
    {
        [SerializeField]
        private int reflectionType;

        public int GetIntParameterValue()
        {
            return reflectionType;
        }
    }
}
