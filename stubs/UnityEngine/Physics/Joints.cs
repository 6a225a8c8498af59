// Stand-in for the Unity engine (UnityEngine): Joint and ConfigurableJoint with the settings the game
// gives them (connected body, anchor, motions, limits, springs, target rotation). The stand-in's
// physics step keeps the body of a joint whose linear motions are locked at the pose that it had on
// the connected body when that was connected (the angular limits are held at that pose too), or, where
// they are limited, within the linear limit of that place, moving the joint's own body as the engine's
// projection does; it makes no contact between the two objects that a joint connects.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ConfigurableJointMotion
    {
        Locked,
        Limited,
        Free
    }

    public enum JointProjectionMode
    {
        None,
        PositionAndRotation
    }

    public struct SoftJointLimit
    {
        /// <summary>
        /// Only the limit is held here; Unity's SoftJointLimit also carries bounciness and
        /// contactDistance.
        /// </summary>
        private float m_Limit;

        public float limit
        {
            get { return m_Limit; }
            set { m_Limit = value; }
        }
    }

    public struct SoftJointLimitSpring
    {
        /// <summary>
        /// Only the spring is held here; Unity's SoftJointLimitSpring also carries a damper.
        /// </summary>
        private float m_Spring;

        public float spring
        {
            get { return m_Spring; }
            set { m_Spring = value; }
        }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        private Rigidbody m_connectedBody;
        private Vector3 m_anchor = Vector3.zero;
        [NonSerialized] internal bool m_hasPose;
        [NonSerialized] internal Vector3 m_connectedPosition;
        [NonSerialized] internal Quaternion m_connectedRotation;

        public Rigidbody connectedBody
        {
            get { return m_connectedBody; }
            set
            {
                m_connectedBody = value;
                m_hasPose = false;
                if (value != null)
                {
                    KeepPose();
                }
            }
        }

        public Vector3 anchor
        {
            get { return m_anchor; }
            set { m_anchor = value; }
        }

        /// <summary>
        /// A joint with no connected body is never live here, so it holds nothing, unlike Unity,
        /// where such a joint ties its body to a fixed point in the world.
        /// </summary>
        internal bool IsLive
        {
            get { return !m_destroyed && m_gameObject != null && m_gameObject.activeInHierarchy && m_connectedBody != null && m_connectedBody.IsLive; }
        }

        /// <summary>The body's pose on the connected body as it stands now, which the joint keeps from then on.</summary>
        internal void KeepPose()
        {
            // The kept pose is the body's pivot in the connected body's space, and anchor plays no
            // part in it, whereas in Unity the joint acts at its anchor.
            Transform connected = m_connectedBody.transform;
            m_connectedPosition = connected.InverseTransformPoint(transform.position);
            m_connectedRotation = Quaternion.Inverse(connected.rotation) * transform.rotation;
            m_hasPose = true;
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

    public class ConfigurableJoint : Joint
    {
        private ConfigurableJointMotion m_xMotion = ConfigurableJointMotion.Free;
        private ConfigurableJointMotion m_yMotion = ConfigurableJointMotion.Free;
        private ConfigurableJointMotion m_zMotion = ConfigurableJointMotion.Free;
        private ConfigurableJointMotion m_angularXMotion = ConfigurableJointMotion.Free;
        private ConfigurableJointMotion m_angularYMotion = ConfigurableJointMotion.Free;
        private ConfigurableJointMotion m_angularZMotion = ConfigurableJointMotion.Free;
        private SoftJointLimit m_linearLimit;
        private SoftJointLimit m_lowAngularXLimit;
        private SoftJointLimit m_highAngularXLimit;
        private SoftJointLimit m_angularYLimit;
        private SoftJointLimit m_angularZLimit;
        private SoftJointLimitSpring m_angularXLimitSpring;
        private SoftJointLimitSpring m_angularYZLimitSpring;
        private JointProjectionMode m_projectionMode;
        private Quaternion m_targetRotation = Quaternion.identity;

        public ConfigurableJointMotion xMotion
        {
            get { return m_xMotion; }
            set { m_xMotion = value; }
        }

        public ConfigurableJointMotion yMotion
        {
            get { return m_yMotion; }
            set { m_yMotion = value; }
        }

        public ConfigurableJointMotion zMotion
        {
            get { return m_zMotion; }
            set { m_zMotion = value; }
        }

        public ConfigurableJointMotion angularXMotion
        {
            get { return m_angularXMotion; }
            set { m_angularXMotion = value; }
        }

        public ConfigurableJointMotion angularYMotion
        {
            get { return m_angularYMotion; }
            set { m_angularYMotion = value; }
        }

        public ConfigurableJointMotion angularZMotion
        {
            get { return m_angularZMotion; }
            set { m_angularZMotion = value; }
        }

        public SoftJointLimit linearLimit
        {
            get { return m_linearLimit; }
            set { m_linearLimit = value; }
        }

        public SoftJointLimit lowAngularXLimit
        {
            get { return m_lowAngularXLimit; }
            set { m_lowAngularXLimit = value; }
        }

        public SoftJointLimit highAngularXLimit
        {
            get { return m_highAngularXLimit; }
            set { m_highAngularXLimit = value; }
        }

        public SoftJointLimit angularYLimit
        {
            get { return m_angularYLimit; }
            set { m_angularYLimit = value; }
        }

        public SoftJointLimit angularZLimit
        {
            get { return m_angularZLimit; }
            set { m_angularZLimit = value; }
        }

        public SoftJointLimitSpring angularXLimitSpring
        {
            get { return m_angularXLimitSpring; }
            set { m_angularXLimitSpring = value; }
        }

        public SoftJointLimitSpring angularYZLimitSpring
        {
            get { return m_angularYZLimitSpring; }
            set { m_angularYZLimitSpring = value; }
        }

        public JointProjectionMode projectionMode
        {
            get { return m_projectionMode; }
            set { m_projectionMode = value; }
        }

        public Quaternion targetRotation
        {
            get { return m_targetRotation; }
            set { m_targetRotation = value; }
        }
    }
}
