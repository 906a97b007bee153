// Stand-in for the Unity engine: the physics step (gravity, drag, resting, trigger and collision messages) and queries.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        class RefEq<T> : IEqualityComparer<T> where T : class
        {
            public bool Equals(T a, T b) => ReferenceEquals(a, b);
            public int GetHashCode(T o) => RuntimeHelpers.GetHashCode(o);
        }
        class PairEq<T> : IEqualityComparer<(T, T)> where T : class
        {
            public bool Equals((T, T) a, (T, T) b) =>
                ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            public int GetHashCode((T, T) p) =>
                HashCode.Combine(RuntimeHelpers.GetHashCode(p.Item1), RuntimeHelpers.GetHashCode(p.Item2));
        }

        // Overlapping pairs (earlier-created collider first) of the last step, and owners' last positions.
        static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>(new PairEq<Collider>());
        static HashSet<(Collider, Collider)> touches = new HashSet<(Collider, Collider)>(new PairEq<Collider>());
        static Dictionary<Transform, Vector3> lastPos = new Dictionary<Transform, Vector3>(new RefEq<Transform>());

        internal static void reset()
        {
            gravity = new Vector3(0, -9.81f, 0);
            triggers.Clear();
            touches.Clear();
            lastPos.Clear();
        }

        static List<Collider> liveColliders()
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (c.enabled) list.Add(c);
            }
            return list;
        }

        static bool inHierarchy(Transform t, Transform root)
        {
            for (; t != null; t = t.parent) if (t == root) return true;
            return false;
        }

        /// <summary>
        /// Every shape other than a sphere is treated as its axis-aligned world bounds, so a
        /// rotated box overlaps wherever the box around it does. Unity uses the collider's real
        /// shape.
        /// </summary>
        static bool overlap(Collider a, Bounds ba, Collider b, Bounds bb)
        {
            bool sa = a is SphereCollider, sb = b is SphereCollider;
            if (sa && sb) return Vector3.Distance(ba.center, bb.center) <= ba.extents.x + bb.extents.x + 1e-4f;
            if (sa) return (bb.ClosestPoint(ba.center) - ba.center).magnitude <= ba.extents.x + 1e-4f;
            if (sb) return (ba.ClosestPoint(bb.center) - bb.center).magnitude <= bb.extents.x + 1e-4f;
            ba.extents += Vector3.one * 1e-4f;
            return ba.Intersects(bb);
        }

        internal static void simulate(float dt, float unscaledDt)
        {
            List<Collider> cols = liveColliders();
            int n = cols.Count;
            var bounds = new Bounds[n];
            var rbs = new Rigidbody[n];
            for (int i = 0; i < n; i++) { bounds[i] = cols[i].bounds; rbs[i] = cols[i].attachedRigidbody; }

            // Owners: the Rigidbody's transform, or the collider's own; velocity from transform movement.
            var moved = new Dictionary<Transform, Vector3>(new RefEq<Transform>());
            var hitVel = new Dictionary<Transform, Vector3>(new RefEq<Transform>());
            var owners = new List<Transform>();
            foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody))) owners.Add(rb.transform);
            for (int i = 0; i < n; i++) if (rbs[i] == null) owners.Add(cols[i].transform);
            foreach (Transform t in owners)
            {
                Vector3 p = t.position;
                moved[t] = dt > 0 && lastPos.TryGetValue(t, out Vector3 last) ? (p - last) / dt : Vector3.zero;
            }

            // Bodies: gravity, forces, drag, motion, then resting on a collider below.
            foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                if (rb.isKinematic) { rb.force = Vector3.zero; continue; }
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity += rb.force * dt;
                rb.force = Vector3.zero;
                rb.velocity *= Math.Max(0, 1 - rb.drag * dt);
                Vector3 delta = rb.velocity * dt;
                Transform tm = rb.transform;
                tm.position += delta;
                hitVel[rb.transform] = rb.velocity + moved[rb.transform];
                // Bodies are only lifted onto colliders below them, with no push-out sideways or
                // downward. A body moving sideways into a wall passes through it in this stub,
                // unlike Unity, which keeps the colliders of non-kinematic bodies apart in every
                // direction.
                float lift = 0;
                for (int i = 0; i < n; i++)
                {
                    if (!ReferenceEquals(rbs[i], rb) || cols[i].isTrigger) continue;
                    Bounds b0 = bounds[i], b1 = b0;
                    b1.center += delta;
                    for (int j = 0; j < n; j++)
                    {
                        if (cols[j].isTrigger || ReferenceEquals(rbs[j], rb) || inHierarchy(cols[j].transform, tm)) continue;
                        Bounds g = bounds[j];
                        if (!b1.Intersects(g)) continue;
                        Vector3 lo = Vector3.Max(b1.min, g.min), hi = Vector3.Min(b1.max, g.max);
                        if (hi.x - lo.x < 1e-4f || hi.z - lo.z < 1e-4f) continue;
                        if (b0.min.y >= g.max.y - 1e-3f || b1.center.y > g.max.y) lift = Math.Max(lift, g.max.y - b1.min.y);
                    }
                }
                if (lift > 0)
                {
                    tm.position += new Vector3(0, lift, 0);
                    delta.y += lift;
                    if (rb.velocity.y < 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                }
                for (int i = 0; i < n; i++) if (ReferenceEquals(rbs[i], rb)) bounds[i].center += delta;
            }

            // Overlapping pairs where one side has a Rigidbody (not both of the same body).
            var nowTriggers = new HashSet<(Collider, Collider)>(new PairEq<Collider>());
            var nowTouches = new List<(int, int)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    if (rbs[i] == null && rbs[j] == null || ReferenceEquals(rbs[i], rbs[j])) continue;
                    if (!overlap(cols[i], bounds[i], cols[j], bounds[j])) continue;
                    if (cols[i].isTrigger || cols[j].isTrigger) nowTriggers.Add((cols[i], cols[j]));
                    else if (rbs[i] != null && !rbs[i].isKinematic || rbs[j] != null && !rbs[j].isKinematic) nowTouches.Add((i, j));
                }

            // Only OnTriggerEnter and OnTriggerExit are sent in this stub. Unity also sends
            // OnTriggerStay each physics step while a pair keeps overlapping.
            foreach (var p in nowTriggers)
                if (!triggers.Contains(p)) sendTrigger(p.Item1, p.Item2, "OnTriggerEnter");
            var live = new HashSet<Collider>(cols, new RefEq<Collider>());
            foreach (var p in triggers)
                if (!nowTriggers.Contains(p) && live.Contains(p.Item1) && live.Contains(p.Item2)
                    && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy)
                    sendTrigger(p.Item1, p.Item2, "OnTriggerExit");
            triggers = nowTriggers;

            // Collisions: one message per pair of bodies that had no touching colliders in the last step.
            var wasTouching = new HashSet<(Component, Component)>(new PairEq<Component>());
            foreach (var p in touches) wasTouching.Add((key(p.Item1), key(p.Item2)));
            var groups = new Dictionary<(Component, Component), List<(int, int)>>(new PairEq<Component>());
            var order = new List<(Component, Component)>();
            var newTouches = new HashSet<(Collider, Collider)>(new PairEq<Collider>());
            foreach (var (i, j) in nowTouches)
            {
                newTouches.Add((cols[i], cols[j]));
                var k = (key(cols[i]), key(cols[j]));
                if (wasTouching.Contains(k) || wasTouching.Contains((k.Item2, k.Item1))) continue;
                if (groups.TryGetValue((k.Item2, k.Item1), out var r)) { r.Add((j, i)); continue; }
                if (!groups.TryGetValue(k, out var g)) { groups[k] = g = new List<(int, int)>(); order.Add(k); }
                g.Add((i, j));
            }
            touches = newTouches;
            // Only OnCollisionEnter is sent in this stub. Unity also sends OnCollisionStay while
            // the bodies keep touching and OnCollisionExit when they part.
            foreach (var k in order)
            {
                var g = groups[k];
                Vector3 va = velocity(k.Item1, moved, hitVel), vb = velocity(k.Item2, moved, hitVel);
                sendCollision(k.Item1, g, cols, bounds, false, va - vb);
                sendCollision(k.Item2, g, cols, bounds, true, vb - va);
            }

            lastPos.Clear();
            foreach (Transform t in owners) if (t != null) lastPos[t] = t.position;
        }

        // The body a collider belongs to: its Rigidbody, else the collider itself.
        static Component key(Collider c) => (Component)c.attachedRigidbody ?? c;

        // Velocity of a body before resting stopped it, counting the transform's own movement.
        static Vector3 velocity(Component k, Dictionary<Transform, Vector3> moved, Dictionary<Transform, Vector3> hitVel)
        {
            if (hitVel.TryGetValue(k.transform, out Vector3 h)) return h;
            moved.TryGetValue(k.transform, out Vector3 v);
            return k is Rigidbody rb ? rb.velocity + v : v;
        }

        static void sendTrigger(Collider a, Collider b, string message)
        {
            send(a, b, message, b);
            send(b, a, message, a);
        }

        // To the collider's object, and to its Rigidbody's object when that is another one.
        static void send(Collider c, Collider other, string message, object arg)
        {
            GameObject go = c.gameObject;
            if (go.activeInHierarchy) Engine.send(go, message, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy) Engine.send(rb.gameObject, message, arg);
        }

        static void sendCollision(Component receiver, List<(int, int)> pairs, List<Collider> cols, Bounds[] bounds,
            bool second, Vector3 relativeVelocity)
        {
            var contacts = new ContactPoint[pairs.Count];
            for (int m = 0; m < pairs.Count; m++)
            {
                int i = second ? pairs[m].Item2 : pairs[m].Item1, j = second ? pairs[m].Item1 : pairs[m].Item2;
                Bounds a = bounds[i], b = bounds[j];
                Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max), ov = hi - lo;
                Vector3 d = a.center - b.center;
                // Here the contact normal always lies along a world axis, chosen by the smallest
                // overlap, and the point is the centre of the overlap box. Unity reports points
                // and normals on the actual collider surfaces.
                Vector3 normal = ov.x <= ov.y && ov.x <= ov.z ? new Vector3(Math.Sign(d.x) >= 0 ? 1 : -1, 0, 0)
                    : ov.y <= ov.z ? new Vector3(0, d.y >= 0 ? 1 : -1, 0) : new Vector3(0, 0, d.z >= 0 ? 1 : -1);
                contacts[m] = new ContactPoint { point = (lo + hi) * 0.5f, normal = normal, thisCollider = cols[i], otherCollider = cols[j] };
            }
            GameObject go = receiver.gameObject;
            if (go.activeInHierarchy)
                Engine.send(go, "OnCollisionEnter", new Collision { contacts = contacts, relativeVelocity = relativeVelocity });
        }

        // Nearest hit within maxDistance among enabled colliders in the mask (triggers included).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in liveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.raycast(ray, maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray, out RaycastHit _, maxDistance, layerMask);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider c in liveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                // A non-sphere collider is tested as its axis-aligned bounds, unlike Unity, which
                // tests the sphere against the collider's actual shape.
                float reach = c is SphereCollider ? radius + b.extents.x : radius;
                Vector3 p = c is SphereCollider ? b.center : b.ClosestPoint(position);
                if ((p - position).sqrMagnitude <= reach * reach) return true;
            }
            return false;
        }
    }
}
