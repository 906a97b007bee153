// Stand-in for the Unity engine: Quaternion and Matrix4x4.
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// Quaternion builds rotations from angles, axes or a look direction and turns vectors.
    /// Matrix4x4.TRS uses that vector product to place a rotation's scaled axes in its columns.
    /// </summary>
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis = axis.normalized;
            double h = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }

        // Unity's order: about Z, then X, then Y (q = qY * qX * qZ).
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public Vector3 eulerAngles
        {
            get
            {
                float m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y), m12 = 2 * (y * z - w * x);
                float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
                float m00 = 1 - 2 * (y * y + z * z), m01 = 2 * (x * y - w * z);
                float sx = Mathf.Clamp(-m12, -1, 1);
                double ex = Math.Asin(sx), ey, ez;
                if (Math.Abs(sx) < 0.99999f)
                {
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    ey = Math.Atan2(sx > 0 ? m01 : -m01, m00);
                    ez = 0;
                }
                return new Vector3(wrap(ex), wrap(ey), wrap(ez));
            }
            set { this = Euler(value); }
        }

        static float wrap(double rad)
        {
            float d = (float)(rad * Mathf.Rad2Deg) % 360f;
            if (d < 0) d += 360f;
            return d >= 360f ? 0 : d;
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return n < 1e-20f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            // A near-zero forward gives identity here with no log, while Unity also logs a message
            // that the viewing vector is zero.
            if (f.sqrMagnitude < 1e-10f) return identity;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-10f) r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.forward, f);
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return fromAxes(r, u, f);
        }

        // Rotation whose matrix has the columns r, u, f.
        internal static Quaternion fromAxes(Vector3 r, Vector3 u, Vector3 f)
        {
            float tr = r.x + u.y + f.z;
            Quaternion q;
            if (tr > 0)
            {
                float s = (float)Math.Sqrt(tr + 1) * 2;
                q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
            }
            else if (r.x > u.y && r.x > f.z)
            {
                float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
                q = new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            else if (u.y > f.z)
            {
                float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
                q = new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
                q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
            }
            return q.norm();
        }

        Quaternion norm()
        {
            float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            return n < 1e-20f ? identity : new Quaternion(x / n, y / n, z / n, w / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2;
            return v + t * q.w + Vector3.Cross(u, t);
        }

        public bool Equals(Quaternion o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
        public override bool Equals(object o) => o is Quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
    }

    // Column-major 4x4 matrix; fields laid out m00, m10, m20, m30, m01, ... as in Unity.
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

        public float this[int row, int column]
        {
            // There is no range check here: Unity throws IndexOutOfRangeException for a row or
            // column outside 0 to 3, and this stub does not.
            get { return Unsafe.Add(ref m00, row + column * 4); }
            set { Unsafe.Add(ref m00, row + column * 4) = value; }
        }

        public static Matrix4x4 identity
        {
            get { var m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1; return m; }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 r = q * Vector3.right * s.x, u = q * Vector3.up * s.y, f = q * Vector3.forward * s.z;
            var m = new Matrix4x4();
            m.m00 = r.x; m.m10 = r.y; m.m20 = r.z;
            m.m01 = u.x; m.m11 = u.y; m.m21 = u.z;
            m.m02 = f.x; m.m12 = f.y; m.m22 = f.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z; m.m33 = 1;
            return m;
        }

        // General inverse by Gauss-Jordan elimination; zero matrix when singular.
        public Matrix4x4 inverse
        {
            get
            {
                var a = new double[4, 8];
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++) a[r, c] = this[r, c];
                    a[r, 4 + r] = 1;
                }
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                    if (Math.Abs(a[p, c]) < 1e-12) return new Matrix4x4();
                    for (int k = 0; k < 8; k++) (a[c, k], a[p, k]) = (a[p, k], a[c, k]);
                    double d = a[c, c];
                    for (int k = 0; k < 8; k++) a[c, k] /= d;
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c) continue;
                        double f = a[r, c];
                        for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k];
                    }
                }
                var m = new Matrix4x4();
                for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) m[r, c] = (float)a[r, 4 + c];
                return m;
            }
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
            return m;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);

        public Vector3 MultiplyPoint(Vector3 p)
        {
            Vector3 v = MultiplyPoint3x4(p);
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            return v / w;
        }

        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z,
            m10 * v.x + m11 * v.y + m12 * v.z,
            m20 * v.x + m21 * v.y + m22 * v.z);
    }
}
