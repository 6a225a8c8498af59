// Stand-in for the Unity engine (UnityEngine): SphereCollider, a sphere given by its centre and radius
// in the object's space; the radius grows with the largest axis of the object's scale.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private float m_radius = 0.5f;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public float radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        internal override bool TryGetShape(Vector3 position, Quaternion rotation, Vector3 scale, out StandIn.ColliderShape shape)
        {
            Vector3 absolute = AbsoluteScale(scale);
            float largest = Math.Max(absolute.x, Math.Max(absolute.y, absolute.z));
            shape = StandIn.ColliderShape.Sphere(position + rotation * Vector3.Scale(m_center, scale), m_radius * largest);
            return true;
        }
    }
}
