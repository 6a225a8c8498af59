/*
 * Asset holding an FMOD reflection event path, a reflection volume in decibels and a distortion
 * amount, all exposed read-only. The Range attributes limit only inspector input, to -80..0 dB and
 * 0..1.
 */
using UnityEngine;
using FMODUnity;

namespace Sonigon
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "WeaponReflectionData_", menuName = "Sonigon/WeaponReflectionData", order = 5)]
    public class WeaponReflectionData : ScriptableObject, ISoundDataFmodEvent
    {
        [EventRef]
        [SerializeField]
        private string reflectionEvent;

        [SerializeField]
        [Range(-80, 0)]
        private float reflectionVolumeDB;

        [SerializeField]
        [Range(0, 1)]
        private float reflectionDistortion;

        public float ReflectionVolumeDB
        {
            get { return reflectionVolumeDB; }
        }

        public float ReflectionDistortion
        {
            get { return reflectionDistortion; }
        }

        public string GetFmodEventPath()
        {
            return reflectionEvent;
        }
    }
}
