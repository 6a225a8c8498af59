// Stand-in for the Unity engine (UnityEngine): Random, the engine's shared random generator.
// One generator, seeded from the clock at start and re-seeded by InitState.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object m_Lock = new object();
        private static System.Random m_Generator = new System.Random(unchecked((int)DateTime.Now.Ticks));

        /// <summary>
        /// Reseeding gives a repeatable sequence drawn from System.Random, so in this stub a given
        /// seed does not reproduce the numbers Unity's own generator gives for that seed.
        /// </summary>
        public static void InitState(int seed)
        {
            lock (m_Lock)
            {
                m_Generator = new System.Random(seed);
            }
        }

        public static float value
        {
            get { return NextFloat(); }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * NextFloat();
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            lock (m_Lock)
            {
                if (minInclusive < maxExclusive)
                {
                    return (int)m_Generator.NextInt64(minInclusive, maxExclusive);
                }
                // Reversed bounds give a value in (maxExclusive, minInclusive].
                return (int)(minInclusive - m_Generator.NextInt64(0, (long)minInclusive - maxExclusive));
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (point.sqrMagnitude <= 1f)
                    {
                        return point;
                    }
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    float sqrLength = point.sqrMagnitude;
                    if (sqrLength <= 1f && sqrLength > 0.0001f)
                    {
                        return point / (float)Math.Sqrt(sqrLength);
                    }
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 point = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (point.sqrMagnitude <= 1f)
                    {
                        return point;
                    }
                }
            }
        }

        public static Quaternion rotation
        {
            get { return rotationUniform; }
        }

        public static Quaternion rotationUniform
        {
            get
            {
                // Shoemake's method: uniform over all rotations.
                float u1 = NextFloat();
                float u2 = NextFloat() * 2f * Mathf.PI;
                float u3 = NextFloat() * 2f * Mathf.PI;
                float a = (float)Math.Sqrt(1f - u1);
                float b = (float)Math.Sqrt(u1);
                return Quaternion.Normalize(new Quaternion(
                    a * (float)Math.Sin(u2),
                    a * (float)Math.Cos(u2),
                    b * (float)Math.Sin(u3),
                    b * (float)Math.Cos(u3)));
            }
        }

        private static float NextFloat()
        {
            lock (m_Lock)
            {
                return (float)m_Generator.NextDouble();
            }
        }
    }
}
