using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// A remote shot as received from the server: the muzzle position and rotation when the shot
    /// carried them, and the sync index of its projectile, int.MaxValue when there is none.
    /// </summary>
    public class ShootDirectionWrapper
    {
        public ShootDirectionWrapper(BulletEffectType bulletEffectType)
        {
            SyncIndex = int.MaxValue;
            BulletEffectType = bulletEffectType;
        }

        public ShootDirectionWrapper(Vector3 position, Quaternion direction, int syncIndex, BulletEffectType bulletEffectType)
        {
            ContainsPositionData = true;
            Position = position;
            Direction = direction;
            SyncIndex = syncIndex;
            BulletEffectType = bulletEffectType;
        }

        public bool ContainsPositionData { get; private set; }

        public Vector3 Position { get; private set; }

        public Quaternion Direction { get; private set; }

        public int SyncIndex { get; private set; }

        public BulletEffectType BulletEffectType { get; private set; }
    }
}
