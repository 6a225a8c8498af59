// Stand-in for the Unity engine (UnityEngine): TerrainCollider, whose shape here is the box that its
// terrain data's size spans from the object's position (terrains are neither rotated nor scaled).
namespace UnityEngine
{
    public class TerrainCollider : Collider
    {
        private TerrainData m_terrainData;

        public TerrainData terrainData
        {
            get { return m_terrainData; }
            set { m_terrainData = value; }
        }

        internal override bool TryGetShape(Vector3 position, Quaternion rotation, Vector3 scale, out StandIn.ColliderShape shape)
        {
            if (m_terrainData == null)
            {
                shape = new StandIn.ColliderShape();
                return false;
            }
            Vector3 size = AbsoluteScale(m_terrainData.size);
            shape = StandIn.ColliderShape.Box(position + size * 0.5f, Quaternion.identity, size * 0.5f);
            return true;
        }
    }
}
