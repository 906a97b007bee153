// Stand-in for the Unity engine: colliders, Rigidbody, collisions and layers.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    // A collider is kept as an oriented box (sphere overrides); bounds is its world AABB.
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // Box in the collider's local space (center, size).
        internal abstract Bounds localBox();

        // World box: center, rotation, half sizes.
        internal void box(out Vector3 c, out Quaternion r, out Vector3 h)
        {
            Bounds b = localBox();
            Transform t = transform;
            c = t.TransformPoint(b.center);
            r = t.rotation;
            h = Vector3.Scale(b.extents, t.lossyScale);
            h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
        }

        /// <summary>
        /// Bounds are computed even when the collider or its object is disabled, unlike Unity,
        /// which then gives an empty box.
        /// </summary>
        public virtual Bounds bounds
        {
            get
            {
                box(out Vector3 c, out Quaternion r, out Vector3 h);
                Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
                Vector3 e = new Vector3(
                    Math.Abs(ax.x) * h.x + Math.Abs(ay.x) * h.y + Math.Abs(az.x) * h.z,
                    Math.Abs(ax.y) * h.x + Math.Abs(ay.y) * h.y + Math.Abs(az.y) * h.z,
                    Math.Abs(ax.z) * h.x + Math.Abs(ay.z) * h.y + Math.Abs(az.z) * h.z);
                return new Bounds(c, e * 2);
            }
        }

        // Ray against the oriented box (slabs); no hit when the origin is inside.
        internal virtual bool raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            box(out Vector3 c, out Quaternion r, out Vector3 h);
            Vector3[] axes = { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
            float[] half = { h.x, h.y, h.z };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(ray.origin - c, axes[i]), d = Vector3.Dot(ray.direction, axes[i]);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (Math.Abs(o) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - o) / d, t2 = (half[i] - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; n = axes[i] * (d > 0 ? -1 : 1); }
                if (t2 < tmax) tmax = t2;
            }
            if (tmin > tmax || tmin < 0 || tmin > maxDistance) return false;
            hit.distance = tmin;
            hit.point = ray.GetPoint(tmin);
            hit.normal = n;
            hit.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds localBox() => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Bounds localBox() => new Bounds(center, Vector3.one * (radius * 2));

        float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (worldRadius * 2));

        internal override bool raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
            float r = worldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            if (q < 0 || disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0 || t > maxDistance) return false;
            hit.distance = t;
            hit.point = ray.GetPoint(t);
            hit.normal = (hit.point - c).normalized;
            hit.collider = this;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
        public int direction = 1;

        internal override Bounds localBox()
        {
            Vector3 s = Vector3.one * (radius * 2);
            // Capsules are kept as boxes here, so rays and bounds use that box, unlike Unity,
            // which uses the rounded capsule shape.
            float len = Math.Max(height, radius * 2);
            if (direction == 0) s.x = len; else if (direction == 1) s.y = len; else s.z = len;
            return new Bounds(center, s);
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex;
        public Mesh sharedMesh;

        internal override Bounds localBox()
        {
            Mesh m = sharedMesh;
            if (m == null)
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf != null) m = mf.sharedMesh;
            }
            // A mesh collider is its mesh's box here, and a unit box when no mesh is found, unlike
            // Unity, which tests the mesh's triangles or convex hull and has no shape without a
            // mesh.
            return m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float drag;
        public float angularDrag = 0.05f;
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;
        internal Vector3 force;     // accumulated until the next physics step
        Vector3 com;
        bool comSet;

        // Local centre of mass: the centre of the attached colliders until it is set.
        public Vector3 centerOfMass
        {
            get
            {
                if (comSet) return com;
                bool any = false;
                Bounds b = new Bounds();
                foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
                {
                    if (c.attachedRigidbody != this) continue;
                    if (any) b.Encapsulate(c.bounds); else b = c.bounds;
                    any = true;
                }
                // The centre here is that of the colliders' combined world boxes, unlike Unity,
                // which weights each collider by its volume.
                return any ? transform.InverseTransformPoint(b.center) : Vector3.zero;
            }
            set { com = value; comSet = true; }
        }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f / mass; break;
                case ForceMode.Acceleration: force += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) =>
            AddForce(new Vector3(x, y, z), mode);

        // Force away from the (lowered) explosion point, fading linearly to 0 at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
        {
            Vector3 c = transform.TransformPoint(centerOfMass);
            Vector3 d = c - explosionPosition;
            if (explosionRadius > 0 && d.magnitude > explosionRadius) return;
            float k = explosionRadius > 0 ? 1 - d.magnitude / explosionRadius : 1;
            d.y += upwardsModifier;
            AddForce(d.normalized * (explosionForce * k), mode);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public ContactPoint[] contacts { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct LayerMask
    {
        public int value;

        static readonly string[] names = new string[32];

        static LayerMask()
        {
            // Layer names are a fixed table here, unlike Unity, which reads them from the
            // project's layer settings.
            string[] table = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
                "Gui", "Menu", "Gismo", "Structure", "Ground", "Street", "Car", "Woods", "Building", "Toy", "Debris" };
            table.CopyTo(names, 0);
        }

        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) m |= 1 << l;
            }
            return m;
        }
    }
}
