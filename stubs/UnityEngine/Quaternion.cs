// Stand-in for the Unity engine: a rotation value.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A rotation held as a unit quaternion. Euler angles are applied in Unity's order: around z,
    /// then x, then y. A rotation made by Euler remembers the angles it was made from (brought into
    /// 0..360), so eulerAngles gives back exactly what was set; other rotations work them out from
    /// the quaternion.
    /// </summary>
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        private Vector3 madeFrom;
        private bool hasMadeFrom;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
            madeFrom = Vector3.zero;
            hasMadeFrom = false;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Math.PI / 360.0;
            double hy = y * Math.PI / 360.0;
            double hz = z * Math.PI / 360.0;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);

            // (rotation around y) * (around x) * (around z)
            Quaternion q = new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
            q.madeFrom = new Vector3(NormalizeAngle(x), NormalizeAngle(y), NormalizeAngle(z));
            q.hasMadeFrom = true;
            return q;
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        /// <summary>The rotation as angles in degrees, each in 0..360.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                if (hasMadeFrom)
                {
                    return madeFrom;
                }
                return ComputeEuler();
            }
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f)
            {
                return identity;
            }
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        /// <summary>
        /// The rotation b followed by a. With an exact identity on one side the other rotation is
        /// returned as it is, so its Euler angles carry through.
        /// </summary>
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            if (a.IsExactIdentity())
            {
                return b;
            }
            if (b.IsExactIdentity())
            {
                return a;
            }
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        /// <summary>The point v rotated by q.</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v + 2w(u x v) + 2u x (u x v), with u the vector part of q
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        public static bool operator ==(Quaternion a, Quaternion b)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            return dot > 0.999999f;
        }

        public static bool operator !=(Quaternion a, Quaternion b)
        {
            return !(a == b);
        }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override bool Equals(object other)
        {
            return other is Quaternion && Equals((Quaternion)other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z, w);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
        }

        private bool IsExactIdentity()
        {
            return x == 0f && y == 0f && z == 0f && w == 1f;
        }

        private Vector3 ComputeEuler()
        {
            double qx = x, qy = y, qz = z, qw = w;
            double m02 = 2.0 * (qx * qz + qw * qy);
            double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);
            double m12 = 2.0 * (qy * qz - qw * qx);
            double m10 = 2.0 * (qx * qy + qw * qz);
            double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
            double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
            double m20 = 2.0 * (qx * qz - qw * qy);

            double cosX = Math.Sqrt(m02 * m02 + m22 * m22);
            double ex = Math.Atan2(-m12, cosX);
            double ey;
            double ez;
            if (cosX > 1e-6)
            {
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            else
            {
                ey = Math.Atan2(-m20, m00);
                ez = 0.0;
            }
            const double toDegrees = 180.0 / Math.PI;
            return new Vector3(
                NormalizeAngle((float)(ex * toDegrees)),
                NormalizeAngle((float)(ey * toDegrees)),
                NormalizeAngle((float)(ez * toDegrees)));
        }

        private static float NormalizeAngle(float angle)
        {
            float a = angle % 360f;
            if (a < 0f)
            {
                a += 360f;
            }
            if (a >= 360f)
            {
                a -= 360f;
            }
            return a + 0f;
        }
    }
}
