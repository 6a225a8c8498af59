using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// One shot as the network layer sends it. A shot made with a muzzle position and rotation has a
    /// direction and counts as a primary weapon shot; the other form names its weapon type and sends
    /// no direction.
    /// </summary>
    public class ShootWrapper
    {
        public ShootWrapper(Vector3 position, Quaternion direction, ProjectileSyncWatcher syncWatcher, BulletEffectType bulletEffectType)
        {
            HasDirection = true;
            Position = position;
            Direction = direction;
            WeaponType = WeaponType.Gun;
            SyncWatcher = syncWatcher;
            BulletEffectType = bulletEffectType;
        }

        public ShootWrapper(bool didShoot, WeaponType weaponType, ProjectileSyncWatcher syncWatcher, BulletEffectType bulletEffectType)
        {
            WeaponType = weaponType;
            SyncWatcher = syncWatcher;
            BulletEffectType = bulletEffectType;
        }

        public bool HasDirection { get; private set; }

        public Vector3 Position { get; private set; }

        public Quaternion Direction { get; private set; }

        public WeaponType WeaponType { get; private set; }

        public ProjectileSyncWatcher SyncWatcher { get; private set; }

        public BulletEffectType BulletEffectType { get; private set; }
    }
}
