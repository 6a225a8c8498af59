using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// The impulse a hit gives, sent with DamageEntity. A RigIndex of 255 means no force.
    /// </summary>
    public class ForceWrapper
    {
        public Vector3 Force { get; private set; }
        public byte RigIndex { get; private set; }
        public byte ForceMode { get; private set; }

        public ForceWrapper(Vector3 force, byte rigIndex, byte forceMode)
        {
            Force = force;
            RigIndex = rigIndex;
            ForceMode = forceMode;
        }
    }
}
