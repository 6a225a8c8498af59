// Stand-in for the Unity engine (UnityEngine): the gradient noise behind Mathf.PerlinNoise.
// A fixed permutation makes the noise the same on every run; values lie in 0..1, 0.5 on the lattice.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Samples 2D gradient noise from a seeded permutation and eight unit gradients, so results
    /// repeat from run to run but need not match Unity's values. The result is clamped to 0..1,
    /// whereas Unity's Mathf.PerlinNoise can return values slightly below 0 or above 1.
    /// </summary>
    internal static class PerlinNoiseTable
    {
        private const int m_Size = 256;
        private static readonly int[] m_Permutation = BuildPermutation();
        private static readonly float[] m_GradientX = BuildGradients(true);
        private static readonly float[] m_GradientY = BuildGradients(false);

        public static float Sample(float x, float y)
        {
            double floorX = Math.Floor(x);
            double floorY = Math.Floor(y);
            float fracX = (float)(x - floorX);
            float fracY = (float)(y - floorY);
            int cellX = (int)(((long)floorX % m_Size + m_Size) % m_Size);
            int cellY = (int)(((long)floorY % m_Size + m_Size) % m_Size);

            float n00 = Corner(cellX, cellY, fracX, fracY);
            float n10 = Corner(cellX + 1, cellY, fracX - 1f, fracY);
            float n01 = Corner(cellX, cellY + 1, fracX, fracY - 1f);
            float n11 = Corner(cellX + 1, cellY + 1, fracX - 1f, fracY - 1f);

            float u = Fade(fracX);
            float v = Fade(fracY);
            float bottom = n00 + (n10 - n00) * u;
            float top = n01 + (n11 - n01) * u;
            float noise = bottom + (top - bottom) * v;

            // Unit gradients keep 2D noise within +-sqrt(1/2).
            return Mathf.Clamp01(0.5f + noise * 0.70710678f);
        }

        private static float Corner(int cellX, int cellY, float dx, float dy)
        {
            int hash = m_Permutation[(m_Permutation[cellX & (m_Size - 1)] + cellY) & (m_Size - 1)] & 7;
            return m_GradientX[hash] * dx + m_GradientY[hash] * dy;
        }

        private static float Fade(float t)
        {
            return t * t * t * (t * (t * 6f - 15f) + 10f);
        }

        private static int[] BuildPermutation()
        {
            int[] permutation = new int[m_Size];
            for (int i = 0; i < m_Size; i++)
            {
                permutation[i] = i;
            }
            uint state = 0x2545F491u;
            for (int i = m_Size - 1; i > 0; i--)
            {
                state = state * 1664525u + 1013904223u;
                int j = (int)((state >> 8) % (uint)(i + 1));
                int swap = permutation[i];
                permutation[i] = permutation[j];
                permutation[j] = swap;
            }
            return permutation;
        }

        private static float[] BuildGradients(bool xComponent)
        {
            float[] gradients = new float[8];
            for (int i = 0; i < 8; i++)
            {
                double angle = i * Math.PI / 4.0;
                gradients[i] = (float)(xComponent ? Math.Cos(angle) : Math.Sin(angle));
            }
            return gradients;
        }
    }
}
