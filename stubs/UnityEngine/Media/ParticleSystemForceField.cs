// Stand-in for the Unity engine (UnityEngine): ParticleSystemForceField. No particles are moved
// here; it holds the gravity and drag that are set.
namespace UnityEngine
{
    public class ParticleSystemForceField : Behaviour
    {
        private ParticleSystem.MinMaxCurve m_gravity;
        private ParticleSystem.MinMaxCurve m_drag;

        public ParticleSystem.MinMaxCurve gravity
        {
            get { return m_gravity; }
            set { m_gravity = value; }
        }

        public ParticleSystem.MinMaxCurve drag
        {
            get { return m_drag; }
            set { m_drag = value; }
        }
    }
}
