// Stand-in for the Unity engine (UnityEngine): BoxCollider, an oriented box given by its centre and
// size in the object's space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private Vector3 m_size = Vector3.one;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public Vector3 size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        internal override bool TryGetShape(Vector3 position, Quaternion rotation, Vector3 scale, out StandIn.ColliderShape shape)
        {
            Vector3 center = position + rotation * Vector3.Scale(m_center, scale);
            shape = StandIn.ColliderShape.Box(center, rotation, Vector3.Scale(AbsoluteScale(m_size), AbsoluteScale(scale)) * 0.5f);
            return true;
        }
    }
}
