// Stand-in for UnityEngine.Quaternion (Unity engine): rotation value type; Euler angles in degrees, Unity's Z-X-Y order.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 0.000001f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// The rotation as Euler angles in degrees, each in 0..360: a rotation about z, then x, then y.
        /// Setting it replaces the rotation with Euler(value).
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return ToEulerDegrees(this); }
            set { this = Euler(value); }
        }

        /// <summary>
        /// A rotation of z degrees about the z axis, then x degrees about the x axis, then y degrees
        /// about the y axis.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion qx = AngleAxisUnit(x, 1f, 0f, 0f);
            Quaternion qy = AngleAxisUnit(y, 0f, 1f, 0f);
            Quaternion qz = AngleAxisUnit(z, 0f, 0f, 1f);
            return qy * qx * qz;
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        /// <summary>A rotation of angle degrees about axis (which need not be of length 1).</summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n.sqrMagnitude == 0f)
            {
                return identity;
            }
            return AngleAxisUnit(angle, n.x, n.y, n.z);
        }

        /// <summary>The rotation that undoes this one.</summary>
        public static Quaternion Inverse(Quaternion rotation)
        {
            float sqr = Dot(rotation, rotation);
            if (sqr <= 0f)
            {
                return identity;
            }
            return new Quaternion(-rotation.x / sqr, -rotation.y / sqr, -rotation.z / sqr, rotation.w / sqr);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        /// <summary>Combined rotation: rhs is applied first, then lhs.</summary>
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        /// <summary>The point rotated by rotation.</summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            // v' = v + 2w (u x v) + 2 u x (u x v), with u the vector part of the quaternion.
            Vector3 u = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 t = Vector3.Cross(u, point) * 2f;
            return point + t * rotation.w + Vector3.Cross(u, t);
        }

        /// <summary>Equal when the two rotations are the same to within a small tolerance.</summary>
        public static bool operator ==(Quaternion lhs, Quaternion rhs) => Dot(lhs, rhs) > 1f - kEpsilon;
        public static bool operator !=(Quaternion lhs, Quaternion rhs) => !(lhs == rhs);

        public bool Equals(Quaternion other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() =>
            x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

        public override string ToString() => ToString("F5");

        public string ToString(string format) =>
            "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", " + y.ToString(format, CultureInfo.InvariantCulture)
            + ", " + z.ToString(format, CultureInfo.InvariantCulture) + ", " + w.ToString(format, CultureInfo.InvariantCulture) + ")";

        private static Quaternion AngleAxisUnit(float degrees, float ax, float ay, float az)
        {
            double half = degrees * (Math.PI / 180.0) * 0.5;
            float s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        /// <summary>Reads the z-x-y Euler angles back out of the rotation's matrix.</summary>
        private static Vector3 ToEulerDegrees(Quaternion q)
        {
            double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
            if (n == 0.0)
            {
                return Vector3.zero;
            }
            double qx = q.x / n;
            double qy = q.y / n;
            double qz = q.z / n;
            double qw = q.w / n;

            // Rotation matrix entries (row, column) of R = Ry * Rx * Rz.
            double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
            double m02 = 2.0 * (qx * qz + qw * qy);
            double m10 = 2.0 * (qx * qy + qw * qz);
            double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
            double m12 = 2.0 * (qy * qz - qw * qx);
            double m20 = 2.0 * (qx * qz - qw * qy);
            double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);

            // m12 = -sin(x); m02 / m22 = tan(y); m10 / m11 = tan(z).
            double sinX = Math.Clamp(-m12, -1.0, 1.0);
            double ex = Math.Asin(sinX);
            double ey;
            double ez;
            if (Math.Abs(sinX) < 0.9999999)
            {
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            else
            {
                // Looking straight up or down: y and z turn about the same axis, so all of it goes to y.
                ey = Math.Atan2(-m20, m00);
                ez = 0.0;
            }

            const double toDeg = 180.0 / Math.PI;
            return new Vector3(WrapDegrees(ex * toDeg), WrapDegrees(ey * toDeg), WrapDegrees(ez * toDeg));
        }

        private static float WrapDegrees(double degrees)
        {
            // Adding 0 turns -0 into 0.
            double wrapped = degrees % 360.0 + 0.0;
            if (wrapped < 0.0)
            {
                wrapped += 360.0;
            }
            float result = (float)wrapped;
            return result >= 360f ? 0f : result;
        }
    }
}
