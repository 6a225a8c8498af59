// Stand-in for the Unity engine (UnityEngine): Rigidbody. Forces and torques gather until the
// stand-in's physics step (PhysicsWorld.Step), which turns them into velocity, adds gravity and drag
// and moves the transform; a body that overlaps a collider that the physics does not move is then
// pushed out of it.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
        Extrapolate
    }

    public class Rigidbody : Component
    {
        internal const float MaxAngularVelocity = 7f;

        private float m_mass = 1f;
        private float m_drag;
        private float m_angularDrag = 0.05f;
        private bool m_useGravity = true;
        private bool m_isKinematic;
        private RigidbodyConstraints m_constraints;
        private RigidbodyInterpolation m_interpolation;
        private Vector3 m_centerOfMass = Vector3.zero;

        [NonSerialized] private Vector3 m_velocity;
        [NonSerialized] private Vector3 m_angularVelocity;
        [NonSerialized] internal Vector3 m_force;
        [NonSerialized] internal Vector3 m_acceleration;
        [NonSerialized] internal Vector3 m_impulse;
        [NonSerialized] internal Vector3 m_velocityChange;
        [NonSerialized] internal Vector3 m_torque;
        [NonSerialized] internal Vector3 m_angularAcceleration;
        [NonSerialized] internal Vector3 m_angularImpulse;
        [NonSerialized] internal Vector3 m_angularVelocityChange;
        [NonSerialized] internal bool m_hasTargetPosition;
        [NonSerialized] internal Vector3 m_targetPosition;

        public Vector3 velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; }
        }

        public Vector3 angularVelocity
        {
            get { return m_angularVelocity; }
            set { m_angularVelocity = value; }
        }

        public float mass
        {
            get { return m_mass; }
            set { m_mass = Math.Max(value, 1e-7f); }
        }

        public float drag
        {
            get { return m_drag; }
            set { m_drag = Math.Max(value, 0f); }
        }

        public float angularDrag
        {
            get { return m_angularDrag; }
            set { m_angularDrag = Math.Max(value, 0f); }
        }

        public bool useGravity
        {
            get { return m_useGravity; }
            set { m_useGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_isKinematic; }
            set { m_isKinematic = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_constraints; }
            set { m_constraints = value; }
        }

        /// <summary>
        /// This stub only stores the mode and nothing reads it, while Unity uses Interpolate or
        /// Extrapolate to smooth the transform between physics steps.
        /// </summary>
        public RigidbodyInterpolation interpolation
        {
            get { return m_interpolation; }
            set { m_interpolation = value; }
        }

        public Vector3 centerOfMass
        {
            get { return m_centerOfMass; }
            set { m_centerOfMass = value; }
        }

        internal Vector3 WorldCenterOfMass
        {
            get { return transform.TransformPoint(m_centerOfMass); }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// This stub puts the centre back at the object's origin, as its zero default does, while
        /// Unity works the centre out again from the attached colliders.
        /// </summary>
        public void ResetCenterOfMass()
        {
            m_centerOfMass = Vector3.zero;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    m_force += force;
                    break;
                case ForceMode.Acceleration:
                    m_acceleration += force;
                    break;
                case ForceMode.Impulse:
                    m_impulse += force;
                    break;
                case ForceMode.VelocityChange:
                    m_velocityChange += force;
                    break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    m_torque += torque;
                    break;
                case ForceMode.Acceleration:
                    m_angularAcceleration += torque;
                    break;
                case ForceMode.Impulse:
                    m_angularImpulse += torque;
                    break;
                case ForceMode.VelocityChange:
                    m_angularVelocityChange += torque;
                    break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - WorldCenterOfMass, force), mode);
        }

        /// <summary>
        /// A push away from the explosion's centre (lowered by upwardsModifier), fading to nothing at its
        /// radius; a radius of 0 pushes with full force at any distance.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 target = WorldCenterOfMass;
            Vector3 source = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 away = target - source;
            float distance = (target - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = away.sqrMagnitude > 1e-12f ? away.normalized : Vector3.up;
            AddForce(direction * (explosionForce * scale), mode);
        }

        public void MovePosition(Vector3 position)
        {
            m_hasTargetPosition = true;
            m_targetPosition = position;
        }

        // The inertia of a solid unit cube of this mass, about axes through the centre of mass.
        internal float Inertia
        {
            // Unity uses an inertia tensor worked out per axis from the attached colliders, so
            // here a body's spin does not depend on its shape or size.
            get { return m_mass / 6f; }
        }

        internal void ClearForces()
        {
            m_force = Vector3.zero;
            m_acceleration = Vector3.zero;
            m_impulse = Vector3.zero;
            m_velocityChange = Vector3.zero;
            m_torque = Vector3.zero;
            m_angularAcceleration = Vector3.zero;
            m_angularImpulse = Vector3.zero;
            m_angularVelocityChange = Vector3.zero;
        }

        internal bool IsLive
        {
            get { return !m_destroyed && m_gameObject != null && m_gameObject.activeInHierarchy; }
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
