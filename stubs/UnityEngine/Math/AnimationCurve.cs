// Stand-in for the Unity engine (UnityEngine): AnimationCurve, keys joined by cubic Hermite segments
// that use each key's tangents, held at the first and last key's value outside the keys.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set { SetKeys(value); }
        }

        public int length
        {
            get { return m_Keys.Count; }
        }

        public Keyframe this[int index]
        {
            get { return m_Keys[index]; }
        }

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0)
            {
                SmoothTangentsAt(index);
            }
            return index;
        }

        public int AddKey(Keyframe key)
        {
            if (IndexOfTime(key.time) >= 0)
            {
                return -1;
            }
            int index = 0;
            while (index < m_Keys.Count && m_Keys[index].time < key.time)
            {
                index++;
            }
            m_Keys.Insert(index, key);
            return index;
        }

        public int MoveKey(int index, Keyframe key)
        {
            Keyframe old = m_Keys[index];
            m_Keys.RemoveAt(index);
            if (IndexOfTime(key.time) >= 0)
            {
                key.time = old.time;
            }
            return AddKey(key);
        }

        public void RemoveKey(int index)
        {
            m_Keys.RemoveAt(index);
        }

        /// <summary>
        /// Outside the keys this stub always holds the first or last key's value. It has no
        /// preWrapMode or postWrapMode, so it cannot loop or ping-pong the way the engine's curve
        /// can.
        /// </summary>
        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            if (count == 1 || time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            if (time >= m_Keys[count - 1].time)
            {
                return m_Keys[count - 1].value;
            }
            int next = 1;
            while (m_Keys[next].time < time)
            {
                next++;
            }
            return EvaluateSegment(m_Keys[next - 1], m_Keys[next], time);
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, tangent),
                new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(
                new Keyframe(timeStart, value, 0f, 0f),
                new Keyframe(timeEnd, value, 0f, 0f));
        }

        /// <summary>
        /// Only the keys' values and tangents shape a segment here. The engine also bends segments
        /// whose keys use weighted tangents, and this stub reads no key weights.
        /// </summary>
        private static float EvaluateSegment(Keyframe from, Keyframe to, float time)
        {
            float span = to.time - from.time;
            if (span <= 0f)
            {
                return to.value;
            }
            if (float.IsInfinity(from.outTangent) || float.IsInfinity(to.inTangent))
            {
                return from.value;
            }
            float t = (time - from.time) / span;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * from.value + h10 * span * from.outTangent + h01 * to.value + h11 * span * to.inTangent;
        }

        private void SetKeys(Keyframe[] keys)
        {
            m_Keys.Clear();
            if (keys == null)
            {
                return;
            }
            // OrderBy is a stable sort: keys that share a time keep their given order.
            m_Keys.AddRange(keys.OrderBy(key => key.time));
        }

        private int IndexOfTime(float time)
        {
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (m_Keys[i].time == time)
                {
                    return i;
                }
            }
            return -1;
        }

        private void SmoothTangentsAt(int index)
        {
            Keyframe key = m_Keys[index];
            bool hasPrevious = index > 0;
            bool hasNext = index < m_Keys.Count - 1;
            float slope = 0f;
            if (hasPrevious && hasNext)
            {
                Keyframe previous = m_Keys[index - 1];
                Keyframe next = m_Keys[index + 1];
                float slopeIn = (key.value - previous.value) / (key.time - previous.time);
                float slopeOut = (next.value - key.value) / (next.time - key.time);
                slope = (slopeIn + slopeOut) * 0.5f;
            }
            else if (hasPrevious)
            {
                Keyframe previous = m_Keys[index - 1];
                slope = (key.value - previous.value) / (key.time - previous.time);
            }
            else if (hasNext)
            {
                Keyframe next = m_Keys[index + 1];
                slope = (next.value - key.value) / (next.time - key.time);
            }
            key.inTangent = slope;
            key.outTangent = slope;
            m_Keys[index] = key;
        }
    }
}
