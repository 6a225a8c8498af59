// Stand-in for the Unity engine (UnityEngine): Collision and ContactPoint, what OnCollisionEnter, Stay
// and Exit receive about the other collider. The stand-in's physics step fills them from the two
// colliders' shapes; the impulse is the one that would stop their approach along the contact normal.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;

        public Vector3 point
        {
            get { return m_Point; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
        }

    }

    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal Vector3 m_RelativeVelocity;
        internal Vector3 m_Impulse;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Rigidbody rigidbody
        {
            get { return m_Rigidbody; }
        }

        /// <summary>The other rigidbody's transform, or its collider's when it has none.</summary>
        public Transform transform
        {
            get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider != null ? m_Collider.transform : null; }
        }

        public GameObject gameObject
        {
            get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider != null ? m_Collider.gameObject : null; }
        }

        public Vector3 relativeVelocity
        {
            get { return m_RelativeVelocity; }
        }

        public Vector3 impulse
        {
            get { return m_Impulse; }
        }

        public ContactPoint[] contacts
        {
            get { return (ContactPoint[])m_Contacts.Clone(); }
        }
    }
}
