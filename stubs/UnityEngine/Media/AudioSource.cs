// Stand-in for the Unity engine (UnityEngine): AudioSource. No sound is made; it holds its clip,
// pitch and play state. As in the engine, a source plays its clip when it is enabled (play on
// awake) and stops when it is disabled.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private AudioClip m_clip;
        private float m_pitch = 1f;
        private bool m_playOnAwake = true;
        [NonSerialized] private bool m_playing;
        [NonSerialized] private float m_playStartTime;

        public AudioClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public float pitch
        {
            get { return m_pitch; }
            set { m_pitch = value; }
        }

        public void Play()
        {
            if (m_clip == null)
            {
                return;
            }
            m_playing = true;
            m_playStartTime = Time.time;
        }

        public void Stop()
        {
            m_playing = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
            }
        }

        internal override void OnEngineEnable()
        {
            if (m_playOnAwake)
            {
                Play();
            }
        }

        internal override void OnEngineDisable()
        {
            Stop();
        }
    }
}
