// Stand-in for the Unity engine (UnityEngine): MeshCollider, whose shape here is its mesh's bounding
// box placed by the object's transform. Added to an object with a MeshFilter, it takes that mesh, as
// the engine does.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        private Mesh m_sharedMesh;
        private bool m_convex;

        public Mesh sharedMesh
        {
            get { return m_sharedMesh; }
            set { m_sharedMesh = value; }
        }

        public bool convex
        {
            get { return m_convex; }
            set { m_convex = value; }
        }

        internal override void OnEngineAwake()
        {
            if (m_sharedMesh == null)
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null)
                {
                    m_sharedMesh = filter.sharedMesh;
                }
            }
            base.OnEngineAwake();
        }

        internal override bool TryGetShape(Vector3 position, Quaternion rotation, Vector3 scale, out StandIn.ColliderShape shape)
        {
            if (m_sharedMesh == null)
            {
                shape = new StandIn.ColliderShape();
                return false;
            }
            Bounds meshBounds = m_sharedMesh.bounds;
            Vector3 center = position + rotation * Vector3.Scale(meshBounds.center, scale);
            shape = StandIn.ColliderShape.Box(center, rotation, Vector3.Scale(AbsoluteScale(meshBounds.extents), AbsoluteScale(scale)));
            return true;
        }
    }
}
