// Stand-in for the Unity engine (UnityEngine): Matrix4x4, a 4x4 transform matrix (mRowColumn fields,
// column vectors, so a point is transformed as M * p), as the transform hierarchy and cameras use it.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Holds sixteen floats addressed by row and column, and builds, inverts, combines and applies
    /// transforms with them. The flat index runs down the columns, so index 4 is row 0 of column 1.
    /// Both indexers and GetColumn and GetRow throw on indices outside 0..15 or 0..3.
    /// </summary>
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00;
        public float m10;
        public float m20;
        public float m30;
        public float m01;
        public float m11;
        public float m21;
        public float m31;
        public float m02;
        public float m12;
        public float m22;
        public float m32;
        public float m03;
        public float m13;
        public float m23;
        public float m33;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            m00 = column0.x; m01 = column1.x; m02 = column2.x; m03 = column3.x;
            m10 = column0.y; m11 = column1.y; m12 = column2.y; m13 = column3.y;
            m20 = column0.z; m21 = column1.z; m22 = column2.z; m23 = column3.z;
            m30 = column0.w; m31 = column1.w; m32 = column2.w; m33 = column3.w;
        }

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00;
                    case 1: return m10;
                    case 2: return m20;
                    case 3: return m30;
                    case 4: return m01;
                    case 5: return m11;
                    case 6: return m21;
                    case 7: return m31;
                    case 8: return m02;
                    case 9: return m12;
                    case 10: return m22;
                    case 11: return m32;
                    case 12: return m03;
                    case 13: return m13;
                    case 14: return m23;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break;
                    case 1: m10 = value; break;
                    case 2: m20 = value; break;
                    case 3: m30 = value; break;
                    case 4: m01 = value; break;
                    case 5: m11 = value; break;
                    case 6: m21 = value; break;
                    case 7: m31 = value; break;
                    case 8: m02 = value; break;
                    case 9: m12 = value; break;
                    case 10: m22 = value; break;
                    case 11: m32 = value; break;
                    case 12: m03 = value; break;
                    case 13: m13 = value; break;
                    case 14: m23 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 zero
        {
            get { return new Matrix4x4(Vector4.zero, Vector4.zero, Vector4.zero, Vector4.zero); }
        }

        public static Matrix4x4 identity
        {
            get
            {
                return new Matrix4x4(
                    new Vector4(1f, 0f, 0f, 0f),
                    new Vector4(0f, 1f, 0f, 0f),
                    new Vector4(0f, 0f, 1f, 0f),
                    new Vector4(0f, 0f, 0f, 1f));
            }
        }

        public Matrix4x4 transpose
        {
            get { return new Matrix4x4(GetRow(0), GetRow(1), GetRow(2), GetRow(3)); }
        }

        public float determinant
        {
            get
            {
                float s0 = m00 * m11 - m10 * m01;
                float s1 = m00 * m12 - m10 * m02;
                float s2 = m00 * m13 - m10 * m03;
                float s3 = m01 * m12 - m11 * m02;
                float s4 = m01 * m13 - m11 * m03;
                float s5 = m02 * m13 - m12 * m03;
                float c5 = m22 * m33 - m32 * m23;
                float c4 = m21 * m33 - m31 * m23;
                float c3 = m21 * m32 - m31 * m22;
                float c2 = m20 * m33 - m30 * m23;
                float c1 = m20 * m32 - m30 * m22;
                float c0 = m20 * m31 - m30 * m21;
                return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
            }
        }

        public Matrix4x4 inverse
        {
            get
            {
                // Inverse by 2x2 sub-determinants of the top and bottom row pairs.
                float s0 = m00 * m11 - m10 * m01;
                float s1 = m00 * m12 - m10 * m02;
                float s2 = m00 * m13 - m10 * m03;
                float s3 = m01 * m12 - m11 * m02;
                float s4 = m01 * m13 - m11 * m03;
                float s5 = m02 * m13 - m12 * m03;
                float c5 = m22 * m33 - m32 * m23;
                float c4 = m21 * m33 - m31 * m23;
                float c3 = m21 * m32 - m31 * m22;
                float c2 = m20 * m33 - m30 * m23;
                float c1 = m20 * m32 - m30 * m22;
                float c0 = m20 * m31 - m30 * m21;
                float det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
                if (det == 0f)
                {
                    return zero;
                }
                float inv = 1f / det;
                Matrix4x4 result;
                result.m00 = (m11 * c5 - m12 * c4 + m13 * c3) * inv;
                result.m01 = (-m01 * c5 + m02 * c4 - m03 * c3) * inv;
                result.m02 = (m31 * s5 - m32 * s4 + m33 * s3) * inv;
                result.m03 = (-m21 * s5 + m22 * s4 - m23 * s3) * inv;
                result.m10 = (-m10 * c5 + m12 * c2 - m13 * c1) * inv;
                result.m11 = (m00 * c5 - m02 * c2 + m03 * c1) * inv;
                result.m12 = (-m30 * s5 + m32 * s2 - m33 * s1) * inv;
                result.m13 = (m20 * s5 - m22 * s2 + m23 * s1) * inv;
                result.m20 = (m10 * c4 - m11 * c2 + m13 * c0) * inv;
                result.m21 = (-m00 * c4 + m01 * c2 - m03 * c0) * inv;
                result.m22 = (m30 * s4 - m31 * s2 + m33 * s0) * inv;
                result.m23 = (-m20 * s4 + m21 * s2 - m23 * s0) * inv;
                result.m30 = (-m10 * c3 + m11 * c1 - m12 * c0) * inv;
                result.m31 = (m00 * c3 - m01 * c1 + m02 * c0) * inv;
                result.m32 = (-m30 * s3 + m31 * s1 - m32 * s0) * inv;
                result.m33 = (m20 * s3 - m21 * s1 + m22 * s0) * inv;
                return result;
            }
        }

        public Quaternion rotation
        {
            get
            {
                Vector3 forward = GetColumn(2);
                Vector3 up = GetColumn(1);
                if (forward.sqrMagnitude < Vector3.kEpsilonNormalSqrt || up.sqrMagnitude < Vector3.kEpsilonNormalSqrt)
                {
                    return Quaternion.identity;
                }
                return Quaternion.LookRotation(forward, up);
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 axisX = GetColumn(0);
                Vector3 axisY = GetColumn(1);
                Vector3 axisZ = GetColumn(2);
                Vector3 scale = new Vector3(axisX.magnitude, axisY.magnitude, axisZ.magnitude);
                if (Vector3.Dot(Vector3.Cross(axisX, axisY), axisZ) < 0f)
                {
                    scale.x = -scale.x;
                }
                return scale;
            }
        }

        public Vector4 GetColumn(int index)
        {
            switch (index)
            {
                case 0: return new Vector4(m00, m10, m20, m30);
                case 1: return new Vector4(m01, m11, m21, m31);
                case 2: return new Vector4(m02, m12, m22, m32);
                case 3: return new Vector4(m03, m13, m23, m33);
                default: throw new IndexOutOfRangeException("Invalid column index!");
            }
        }

        public Vector4 GetRow(int index)
        {
            switch (index)
            {
                case 0: return new Vector4(m00, m01, m02, m03);
                case 1: return new Vector4(m10, m11, m12, m13);
                case 2: return new Vector4(m20, m21, m22, m23);
                case 3: return new Vector4(m30, m31, m32, m33);
                default: throw new IndexOutOfRangeException("Invalid row index!");
            }
        }

        public void SetColumn(int index, Vector4 column)
        {
            this[0, index] = column.x;
            this[1, index] = column.y;
            this[2, index] = column.z;
            this[3, index] = column.w;
        }

        public void SetRow(int index, Vector4 row)
        {
            this[index, 0] = row.x;
            this[index, 1] = row.y;
            this[index, 2] = row.z;
            this[index, 3] = row.w;
        }

        public Vector3 GetPosition()
        {
            return new Vector3(m03, m13, m23);
        }

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            this = TRS(pos, q, s);
        }

        public Vector3 MultiplyPoint(Vector3 point)
        {
            Vector3 result = MultiplyPoint3x4(point);
            float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
            // When w is zero, the point comes back undivided. Unity's MultiplyPoint always
            // multiplies by 1/w, so there it gives infinite or NaN components. For w of 1, both
            // give the same result.
            if (w != 0f && w != 1f)
            {
                result /= w;
            }
            return result;
        }

        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(
                m00 * point.x + m01 * point.y + m02 * point.z + m03,
                m10 * point.x + m11 * point.y + m12 * point.z + m13,
                m20 * point.x + m21 * point.y + m22 * point.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 vector)
        {
            return new Vector3(
                m00 * vector.x + m01 * vector.y + m02 * vector.z,
                m10 * vector.x + m11 * vector.y + m12 * vector.z,
                m20 * vector.x + m21 * vector.y + m22 * vector.z);
        }

        public static Matrix4x4 Translate(Vector3 vector)
        {
            Matrix4x4 result = identity;
            result.m03 = vector.x;
            result.m13 = vector.y;
            result.m23 = vector.z;
            return result;
        }

        public static Matrix4x4 Rotate(Quaternion q)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            Matrix4x4 result = identity;
            result.m00 = 1f - (yy + zz); result.m01 = xy - wz; result.m02 = xz + wy;
            result.m10 = xy + wz; result.m11 = 1f - (xx + zz); result.m12 = yz - wx;
            result.m20 = xz - wy; result.m21 = yz + wx; result.m22 = 1f - (xx + yy);
            return result;
        }

        public static Matrix4x4 Scale(Vector3 vector)
        {
            Matrix4x4 result = identity;
            result.m00 = vector.x;
            result.m11 = vector.y;
            result.m22 = vector.z;
            return result;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 result = Rotate(q);
            result.m00 *= s.x; result.m10 *= s.x; result.m20 *= s.x;
            result.m01 *= s.y; result.m11 *= s.y; result.m21 *= s.y;
            result.m02 *= s.z; result.m12 *= s.z; result.m22 *= s.z;
            result.m03 = pos.x;
            result.m13 = pos.y;
            result.m23 = pos.z;
            return result;
        }

        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float cotangent = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
            float depth = zNear - zFar;
            Matrix4x4 result = zero;
            result.m00 = cotangent / aspect;
            result.m11 = cotangent;
            result.m22 = (zFar + zNear) / depth;
            result.m23 = 2f * zFar * zNear / depth;
            result.m32 = -1f;
            return result;
        }

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 result = identity;
            result.m00 = 2f / (right - left);
            result.m11 = 2f / (top - bottom);
            result.m22 = -2f / (zFar - zNear);
            result.m03 = -(right + left) / (right - left);
            result.m13 = -(top + bottom) / (top - bottom);
            result.m23 = -(zFar + zNear) / (zFar - zNear);
            return result;
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 result = zero;
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    result[row, column] =
                        lhs[row, 0] * rhs[0, column] +
                        lhs[row, 1] * rhs[1, column] +
                        lhs[row, 2] * rhs[2, column] +
                        lhs[row, 3] * rhs[3, column];
                }
            }
            return result;
        }

        public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector)
        {
            return new Vector4(
                lhs.m00 * vector.x + lhs.m01 * vector.y + lhs.m02 * vector.z + lhs.m03 * vector.w,
                lhs.m10 * vector.x + lhs.m11 * vector.y + lhs.m12 * vector.z + lhs.m13 * vector.w,
                lhs.m20 * vector.x + lhs.m21 * vector.y + lhs.m22 * vector.z + lhs.m23 * vector.w,
                lhs.m30 * vector.x + lhs.m31 * vector.y + lhs.m32 * vector.z + lhs.m33 * vector.w);
        }

        public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            return lhs.GetColumn(0) == rhs.GetColumn(0)
                && lhs.GetColumn(1) == rhs.GetColumn(1)
                && lhs.GetColumn(2) == rhs.GetColumn(2)
                && lhs.GetColumn(3) == rhs.GetColumn(3);
        }

        public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            return other is Matrix4x4 matrix && Equals(matrix);
        }

        public bool Equals(Matrix4x4 other)
        {
            return GetColumn(0).Equals(other.GetColumn(0))
                && GetColumn(1).Equals(other.GetColumn(1))
                && GetColumn(2).Equals(other.GetColumn(2))
                && GetColumn(3).Equals(other.GetColumn(3));
        }

        public override int GetHashCode()
        {
            return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return ToString(null);
        }

        public string ToString(string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "F5";
            }
            CultureInfo culture = CultureInfo.InvariantCulture;
            string result = "";
            for (int row = 0; row < 4; row++)
            {
                result += this[row, 0].ToString(format, culture) + "\t"
                    + this[row, 1].ToString(format, culture) + "\t"
                    + this[row, 2].ToString(format, culture) + "\t"
                    + this[row, 3].ToString(format, culture) + "\n";
            }
            return result;
        }
    }
}
