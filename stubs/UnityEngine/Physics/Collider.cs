// Stand-in for the Unity engine (UnityEngine): Collider, the base of the shapes that physics queries
// and contacts see. Each kind gives its world shape from its transform; the stand-in's PhysicsWorld
// keeps the list of colliders that are awake.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_enabled = true;
        private bool m_isTrigger;
        private PhysicMaterial m_material;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_isTrigger; }
            set { m_isTrigger = value; }
        }

        public PhysicMaterial material
        {
            get { return m_material; }
            set { m_material = value; }
        }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                if (m_gameObject == null)
                {
                    return null;
                }
                for (Transform t = m_gameObject.m_transform; t != null; t = t.m_parent)
                {
                    foreach (Component component in t.gameObject.m_components)
                    {
                        Rigidbody body = component as Rigidbody;
                        if (body != null && !body.m_destroyed)
                        {
                            return body;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>The world-space bounding box; empty when the collider is disabled or its object inactive.</summary>
        public Bounds bounds
        {
            get
            {
                ColliderShape shape;
                if (!IsLive || !TryGetWorldShape(out shape))
                {
                    return new Bounds(m_gameObject == null ? Vector3.zero : transform.position, Vector3.zero);
                }
                return shape.Bounds;
            }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            ColliderShape shape;
            if (!TryGetWorldShape(out shape))
            {
                return position;
            }
            return shape.ClosestPoint(position);
        }

        internal bool IsLive
        {
            get { return !m_destroyed && m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
        }

        internal bool TryGetWorldShape(out ColliderShape shape)
        {
            Transform t = transform;
            if (t == null)
            {
                shape = new ColliderShape();
                return false;
            }
            return TryGetShape(t.position, t.rotation, t.lossyScale, out shape);
        }

        /// <summary>The collider's shape when its object stands at the given pose with the given scale.</summary>
        internal virtual bool TryGetShape(Vector3 position, Quaternion rotation, Vector3 scale, out ColliderShape shape)
        {
            shape = new ColliderShape();
            return false;
        }

        internal static Vector3 AbsoluteScale(Vector3 scale)
        {
            return new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z));
        }

        internal override void OnEngineAwake()
        {
            PhysicsWorld.Register(this);
        }

        internal override void OnEngineDestroy()
        {
            PhysicsWorld.Unregister(this);
        }
    }
}
