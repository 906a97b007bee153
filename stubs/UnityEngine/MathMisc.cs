// Stand-in for the Unity engine: Color, Color32, Rect, Bounds, Ray, RaycastHit, Mathf, Random, AnimationCurve.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1) { }

        public static Color black => new Color(0, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color clear => new Color(0, 0, 0, 0);
        public static Color red => new Color(1, 0, 0, 1);

        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }

        public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
        public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    [Serializable]
    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    // Axis-aligned box kept as center and extents.
    public struct Bounds
    {
        Vector3 c, e;

        public Bounds(Vector3 center, Vector3 size) { c = center; e = size * 0.5f; }

        public Vector3 center { get { return c; } set { c = value; } }
        public Vector3 size { get { return e * 2; } set { e = value * 0.5f; } }
        public Vector3 extents { get { return e; } set { e = value; } }
        public Vector3 min { get { return c - e; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return c + e; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max) { e = (max - min) * 0.5f; c = min + e; }
        public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }

        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }

        public bool Intersects(Bounds b)
        {
            Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
            return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
        }

        public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);

        public override string ToString() => "Center: " + c.ToString() + ", Extents: " + e.ToString();
    }

    public struct Ray
    {
        Vector3 o, d;

        public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }

        public Vector3 origin { get { return o; } set { o = value; } }
        public Vector3 direction { get { return d; } set { d = value.normalized; } }
        public Vector3 GetPoint(float distance) => o + d * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// This always gives the collider's transform, while Unity gives the transform of the
        /// collider's attached Rigidbody when there is one, which can be on a parent object.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int v) => Math.Abs(v);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        // Rounds half to even, as Unity does.
        public static float Round(float f) => (float)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta) return target;
            return current + Math.Sign(target - current) * maxDelta;
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
    }

    public static class Random
    {
        /// <summary>
        /// This is System.Random, so a given seed yields a different sequence here than Unity's own
        /// generator does, and seeded runs repeat only within this stub.
        /// </summary>
        static System.Random rng = new System.Random();

        // Seeds the generator (the host calls it for repeatable runs).
        public static void InitState(int seed) { rng = new System.Random(seed); }

        // Both float forms include their ends.
        public static float value => rng.Next(0x1000001) / 16777216f;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = rng.NextDouble() * 2 - 1, a = rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(1 - z * z);
                return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)z);
            }
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    // Hermite curve through its keys (tangents 0 give a smooth ease); clamped at both ends; 0 without keys.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() : this(new Keyframe[0]) { }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
            Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time));
        }

        /// <summary>
        /// This always clamps past the first and last keys, while Unity curves have pre- and
        /// post-wrap modes, such as loop and ping-pong, that can be set.
        /// </summary>
        public float Evaluate(float time)
        {
            int n = keys.Length;
            if (n == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[n - 1].time) return keys[n - 1].value;
            int i = 0;
            while (time > keys[i + 1].time) i++;
            Keyframe k0 = keys[i], k1 = keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0) return k1.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * k0.outTangent * dt
                + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
        }
    }
}
