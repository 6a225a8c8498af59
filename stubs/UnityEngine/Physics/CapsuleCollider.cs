// Stand-in for the Unity engine (UnityEngine): CapsuleCollider, a sphere swept along a segment on one
// of the object's axes (direction 0, 1, 2 for X, Y, Z), given by centre, radius and total height.
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private float m_radius = 0.5f;
        private float m_height = 2f;
        private int m_direction = 1;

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

        public float height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public int direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        internal override bool TryGetShape(Vector3 position, Quaternion rotation, Vector3 scale, out StandIn.ColliderShape shape)
        {
            Vector3 absolute = AbsoluteScale(scale);
            int along = Mathf.Clamp(m_direction, 0, 2);
            float across = Math.Max(absolute[(along + 1) % 3], absolute[(along + 2) % 3]);
            float radius = Math.Abs(m_radius) * across;
            float halfSegment = Math.Max(Math.Abs(m_height) * absolute[along] * 0.5f - radius, 0f);
            Vector3 axis = Vector3.zero;
            axis[along] = 1f;
            Vector3 center = position + rotation * Vector3.Scale(m_center, scale);
            Vector3 offset = rotation * axis * halfSegment;
            shape = StandIn.ColliderShape.Capsule(center - offset, center + offset, radius);
            return true;
        }
    }
}
