/*
 * Wraps a pickup and two integer ids so the gun can be handled as a server entity.
 */
using UnityEngine;

namespace Landfall.Network
{
    public class NetworkGun : IServerEntity
    {

        /// <summary>
        /// Read from the pickup's transform on every access, so it follows the pickup as it moves.
        /// </summary>
        public Vector3 GunPosition
        {
            get
            {
                return PickUpGun.transform.position;
            }
        }

        public Pickup PickUpGun { get; private set; }
        public int GunIndex { get; private set; }

        public int GunUniqueIdentifier { get; private set; }

        public NetworkGun(Pickup p, int i,int u)
        {
            PickUpGun = p;
            GunIndex = i;
            GunUniqueIdentifier = u;
        }
        /// <summary>
        /// Returns null for every gun; no chunk is tracked.
        /// </summary>
        public ChunkDataServer GetChunkPosition()
        {
            return null;
        }
    }
}
