// Stand-in for FMOD for Unity (FMODUnity): RuntimeUtils, the conversions from engine positions and
// transforms to FMOD 3D attributes, as extension methods.
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(this Vector3 position)
        {
            FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
            attributes.position = ToFMODVector(position);
            attributes.forward = ToFMODVector(Vector3.forward);
            attributes.up = ToFMODVector(Vector3.up);
            return attributes;
        }

        public static FMOD.ATTRIBUTES_3D To3DAttributes(this Transform transform)
        {
            FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
            attributes.position = ToFMODVector(transform.position);
            attributes.forward = ToFMODVector(transform.forward);
            attributes.up = ToFMODVector(transform.up);
            return attributes;
        }

        /// <summary>
        /// This is an internal, non-extension helper in this stub; in FMOD for Unity, ToFMODVector
        /// is a public extension method on Vector3.
        /// </summary>
        internal static FMOD.VECTOR ToFMODVector(Vector3 vector)
        {
            FMOD.VECTOR result;
            result.x = vector.x;
            result.y = vector.y;
            result.z = vector.z;
            return result;
        }
    }
}
