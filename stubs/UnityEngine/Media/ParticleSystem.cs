// Stand-in for the Unity engine (UnityEngine): ParticleSystem. Nothing is drawn and particles have
// no positions. A system keeps the engine's default settings (a looping 5 second cycle that plays
// on awake, 10 particles a second, each living 5 seconds, at most 1000 at once) and counts its
// particles over game time, so that its play state, emitting state and particle count read back as
// in the engine: Stop ends emission and the system stops playing once its last particle has died.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        /// <summary>
        /// This stub gives the duration, looping, play-on-awake, lifetime, rate and maximum
        /// particle count no setters, so they stay at these defaults. Unity lets them be changed
        /// through the main and emission modules.
        /// </summary>
        private float m_duration = 5f;
        private bool m_looping = true;
        private bool m_playOnAwake = true;
        private float m_startLifetime = 5f;
        private float m_rateOverTime = 10f;
        private int m_maxParticles = 1000;
        private Color m_startColor = Color.white;

        [NonSerialized] private bool m_playing;
        [NonSerialized] private bool m_emitting;
        [NonSerialized] private float m_cycleStart;
        [NonSerialized] private float m_nextEmission;
        [NonSerialized] private float m_updatedTime;
        [NonSerialized] private readonly Queue<float> m_deathTimes = new Queue<float>();

        public bool isPlaying
        {
            get
            {
                Advance();
                return m_playing;
            }
        }

        public bool isEmitting
        {
            get
            {
                Advance();
                return m_playing && m_emitting;
            }
        }

        public int particleCount
        {
            get
            {
                Advance();
                return m_deathTimes.Count;
            }
        }

        public Color startColor
        {
            get { return m_startColor; }
            set { m_startColor = value; }
        }

        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.PlaySelf();
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.StopEmitting();
            }
        }

        public void Emit(int count)
        {
            Advance();
            for (int i = 0; i < count; i++)
            {
                AddParticle(m_updatedTime);
            }
            if (!m_playing && m_deathTimes.Count > 0)
            {
                m_playing = true;
                m_emitting = false;
            }
        }

        internal override void OnEngineEnable()
        {
            if (m_playOnAwake)
            {
                PlaySelf();
            }
        }

        internal override void OnEngineDisable()
        {
            m_playing = false;
            m_emitting = false;
            m_deathTimes.Clear();
        }

        private void PlaySelf()
        {
            Advance();
            if (m_playing && m_emitting)
            {
                return;
            }
            m_playing = true;
            m_emitting = true;
            m_cycleStart = m_updatedTime;
            m_nextEmission = m_updatedTime + (m_rateOverTime > 0f ? 1f / m_rateOverTime : 0f);
        }

        private void StopEmitting()
        {
            Advance();
            m_emitting = false;
            if (m_deathTimes.Count == 0)
            {
                m_playing = false;
            }
        }

        private void AddParticle(float birthTime)
        {
            RemoveDead(birthTime);
            if (m_deathTimes.Count < m_maxParticles)
            {
                m_deathTimes.Enqueue(birthTime + m_startLifetime);
            }
        }

        private void RemoveDead(float time)
        {
            while (m_deathTimes.Count > 0 && m_deathTimes.Peek() <= time)
            {
                m_deathTimes.Dequeue();
            }
        }

        private void Advance()
        {
            float now = Time.time;
            if (m_playing && m_emitting)
            {
                float end = m_looping ? now : Mathf.Min(now, m_cycleStart + m_duration);
                if (m_rateOverTime > 0f)
                {
                    float interval = 1f / m_rateOverTime;
                    while (m_nextEmission <= end)
                    {
                        AddParticle(m_nextEmission);
                        m_nextEmission += interval;
                    }
                }
                if (!m_looping && now >= m_cycleStart + m_duration)
                {
                    m_emitting = false;
                }
            }
            RemoveDead(now);
            if (m_playing && !m_emitting && m_deathTimes.Count == 0)
            {
                m_playing = false;
            }
            m_updatedTime = now;
        }

        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// This stub only lets a MinMaxCurve be made from a float, and the constant cannot be
            /// read back. Unity's MinMaxCurve exposes it through its constant property and also
            /// supports curve and random modes.
            /// </summary>
            private float m_constant;

            public static implicit operator MinMaxCurve(float constant)
            {
                MinMaxCurve curve = new MinMaxCurve();
                curve.m_constant = constant;
                return curve;
            }
        }
    }
}
