// Stand-in for the Unity engine (UnityEngine): Animator. Nothing is animated here; it holds the
// state that was last played on each layer and its playback speed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private float m_speed = 1f;
        [NonSerialized] private readonly Dictionary<int, string> m_playedStates = new Dictionary<int, string>();
        [NonSerialized] private readonly Dictionary<int, float> m_playedTimes = new Dictionary<int, float>();

        public float speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int layerIndex = layer < 0 ? 0 : layer;
            m_playedStates[layerIndex] = stateName;
            m_playedTimes[layerIndex] = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }
    }
}
