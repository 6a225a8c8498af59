using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// Packs rotations and directions for packets. A rotation is written as the index (0 to 3) of
    /// its largest component followed by the other three as 16-bit values (7 bytes), or as one
    /// byte of 4 plus that index when the other three are zero. A direction is three signed
    /// bytes, one per axis, of a vector no longer than 1.
    /// </summary>
    public static class NetworkOptimizationHelper
    {
        private const float SMALLEST_THREE_RANGE = 0.70710678f;

        public static byte[] OptimizeQuaternion(Quaternion rotation)
        {
            byte largest = 0;
            for (byte i = 1; i < 4; i++)
            {
                if (Mathf.Abs(rotation[i]) > Mathf.Abs(rotation[largest]))
                {
                    largest = i;
                }
            }

            // q and -q are the same rotation, so the largest component is made positive and
            // rebuilt from the other three.
            float sign = rotation[largest] < 0f ? -1f : 1f;
            byte[] data = new byte[7];
            data[0] = largest;
            bool onlyLargest = true;
            int offset = 1;
            for (int i = 0; i < 4; i++)
            {
                if (i == largest)
                {
                    continue;
                }
                float value = Mathf.Clamp(rotation[i] * sign / SMALLEST_THREE_RANGE, -1f, 1f);
                short packed = (short)Mathf.RoundToInt(value * short.MaxValue);
                if (packed != 0)
                {
                    onlyLargest = false;
                }
                data[offset] = (byte)packed;
                data[offset + 1] = (byte)(packed >> 8);
                offset += 2;
            }

            if (onlyLargest)
            {
                return new byte[] { (byte)(4 + largest) };
            }
            return data;
        }

        public static Quaternion ConstructQuaternion(byte level)
        {
            Quaternion rotation = new Quaternion(0f, 0f, 0f, 0f);
            rotation[level - 4] = 1f;
            return rotation;
        }

        public static Quaternion ConstructQuaternion(byte level, byte[] data)
        {
            Quaternion rotation = new Quaternion(0f, 0f, 0f, 0f);
            float sum = 0f;
            int offset = 0;
            for (int i = 0; i < 4; i++)
            {
                if (i == level)
                {
                    continue;
                }
                short packed = (short)(data[offset] | (data[offset + 1] << 8));
                float value = packed / (float)short.MaxValue * SMALLEST_THREE_RANGE;
                rotation[i] = value;
                sum += value * value;
                offset += 2;
            }
            rotation[level] = Mathf.Sqrt(Mathf.Max(0f, 1f - sum));
            return rotation;
        }

        public static byte[] OptimizeDirection(Vector3 direction)
        {
            if (direction.sqrMagnitude > 1f)
            {
                direction.Normalize();
            }
            return new byte[]
            {
                (byte)(sbyte)Mathf.RoundToInt(direction.x * sbyte.MaxValue),
                (byte)(sbyte)Mathf.RoundToInt(direction.y * sbyte.MaxValue),
                (byte)(sbyte)Mathf.RoundToInt(direction.z * sbyte.MaxValue)
            };
        }

        public static Vector3 ConstructDirection(byte[] data)
        {
            return new Vector3((sbyte)data[0], (sbyte)data[1], (sbyte)data[2]) / sbyte.MaxValue;
        }
    }
}
