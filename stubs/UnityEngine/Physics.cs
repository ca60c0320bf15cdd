// Stand-in for the Unity engine: plain physics (axis-aligned boxes, raycasts, contact messages).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // The Rigidbody on this object or the nearest parent, as in Unity.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World-space box; a plain collider is a point at its position.
        internal virtual void GetBox(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        // Centre and size scaled by the object's scale; rotation ignored.
        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 p = transform.position;
            Vector3 c = new Vector3(p.x + center.x * s.x, p.y + center.y * s.y, p.z + center.z * s.z);
            Vector3 h = new Vector3(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f, Math.Abs(size.z * s.z) / 2f);
            min = new Vector3(c.x - h.x, c.y - h.y, c.z - h.z);
            max = new Vector3(c.x + h.x, c.y + h.y, c.z + h.z);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        /// <summary>
        /// useGravity is never read, and Physics.gravity is never applied to velocity. Unity, by
        /// contrast, accelerates such bodies by gravity on each physics step.
        /// </summary>
        public bool useGravity = true;

        // Forces go straight into velocity; the stand-in does not move bodies.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        // Push away from position, falling off linearly to 0 at radius (no effect beyond it).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = transform.position - explosionPosition;
            float dist = d.magnitude;
            if (dist == 0f) return;
            float k = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            if (k <= 0f) return;
            AddForce(d / dist * (explosionForce * k), ForceMode.Force);
        }

        // Drag slows the body each frame; a nearly still body comes to rest.
        internal void ApplyDrag()
        {
            velocity *= Math.Max(0f, 1f - drag * Time.fixedDeltaTime);
            if (velocity.magnitude < 0.01f) velocity = Vector3.zero;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public class Collision
    {
        readonly Collider other;
        readonly ContactPoint[] points;
        internal Collision(Collider other, ContactPoint[] points)
        {
            this.other = other;
            this.points = points;
        }

        public Collider collider => other;
        public Rigidbody rigidbody => other != null ? other.attachedRigidbody : null;
        // As in Unity: the other's Rigidbody object if it has one, else the collider's.
        public Transform transform => rigidbody != null ? rigidbody.transform : other.transform;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : other.gameObject;
        /// <summary>
        /// The same array is returned on every read here, so changes to it persist. Unity's
        /// contacts property allocates a new array each time it is read.
        /// </summary>
        public ContactPoint[] contacts => points;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
        public Vector3 normal;

        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                Rigidbody rb = collider.attachedRigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Pairs overlapping last frame; value: true for a trigger pair.
        static Dictionary<Pair, bool> overlaps = new Dictionary<Pair, bool>(new PairComparer());

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity)
        {
            return Cast(origin, direction, maxDistance).ToArray();
        }

        // All hits along the ray, nearest first.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len == 0f || float.IsNaN(len)) return hits;
            Vector3 d = direction / len;
            foreach (Collider c in Colliders())
            {
                // Triggers are always skipped here. In Unity, raycasts hit triggers by default,
                // because Physics.queriesHitTriggers starts out true.
                if (c.isTrigger) continue;
                c.GetBox(out Vector3 min, out Vector3 max);
                if (RayBox(origin, d, min, max, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = n });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // Slab test; a ray starting inside the box (entry behind the origin) misses it.
        static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter, out Vector3 normal)
        {
            tEnter = float.NegativeInfinity;
            normal = Vector3.zero;
            float tExit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i), di = Get(d, i), lo = Get(min, i), hi = Get(max, i);
                if (di == 0f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tEnter) { tEnter = t1; axis = i; }
                if (t2 < tExit) tExit = t2;
            }
            if (axis < 0 || tEnter < 0f || tEnter > tExit) return false;
            float sign = Get(d, axis) > 0f ? -1f : 1f;
            normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            return true;
        }

        static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        // Enabled colliders of active live objects, snapshot.
        static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in new List<GameObject>(GameObject.All))
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Component c in new List<Component>(go.components))
                    if (c is Collider col && col != null && col.enabled) list.Add(col);
            }
            return list;
        }

        static bool Alive(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        // Once per frame: drag on bodies, then trigger and collision messages.
        internal static void Step()
        {
            foreach (GameObject go in new List<GameObject>(GameObject.All))
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Rigidbody rb && rb != null) rb.ApplyDrag();
            }

            List<Collider> cols = Colliders();
            Dictionary<Pair, bool> now = new Dictionary<Pair, bool>(new PairComparer());
            List<Pair> order = new List<Pair>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject) || (a.isTrigger && b.isTrigger)) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra != null && ReferenceEquals(ra, rb)) continue; // one body's own colliders
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Only solid pairs need a Rigidbody here; two trigger-or-solid colliders
                    // without bodies still exchange trigger messages. Unity, by contrast, sends
                    // trigger events only when at least one of the two has a Rigidbody.
                    if (!trigger && ra == null && rb == null) continue;
                    if (!Overlap(a, b)) continue;
                    Pair p = new Pair(a, b);
                    now[p] = trigger;
                    order.Add(p);
                }

            Dictionary<Pair, bool> before = overlaps;
            overlaps = now;

            // Only OnTriggerEnter, OnTriggerStay and OnCollisionEnter are ever sent; pairs that
            // stop overlapping get nothing. Unity, by contrast, also sends OnTriggerExit,
            // OnCollisionStay and OnCollisionExit.
            foreach (Pair p in order)
            {
                bool isNew = !before.ContainsKey(p);
                if (now[p])
                {
                    if (isNew) { SendBoth(p, "OnTriggerEnter"); }
                    SendBoth(p, "OnTriggerStay");
                }
                else if (isNew && Alive(p.a) && Alive(p.b))
                {
                    Collision ca = MakeCollision(p.a, p.b), cb = MakeCollision(p.b, p.a);
                    if (Alive(p.a) && Alive(p.b)) Send(p.a, "OnCollisionEnter", ca);
                    if (Alive(p.a) && Alive(p.b)) Send(p.b, "OnCollisionEnter", cb);
                }
            }

        }

        // Each side gets the message with the other collider.
        static void SendBoth(Pair p, string msg)
        {
            if (Alive(p.a) && Alive(p.b)) Send(p.a, msg, p.b);
            if (Alive(p.a) && Alive(p.b)) Send(p.b, msg, p.a);
        }

        // To the collider's object and, if different, its Rigidbody's object.
        static void Send(Collider c, string msg, object arg)
        {
            GameObject go = c.gameObject;
            Rigidbody rb = c.attachedRigidbody;
            go.SendMessage(msg, arg);
            if (rb != null && !ReferenceEquals(rb.gameObject, go) && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(msg, arg);
        }

        // AABB intersection; touching counts.
        static bool Overlap(Collider a, Collider b)
        {
            a.GetBox(out Vector3 amin, out Vector3 amax);
            b.GetBox(out Vector3 bmin, out Vector3 bmax);
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y
                && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        // The collision as 'self' sees it: one contact at the centre of the overlap box,
        // normal along the axis of least overlap, pointing from the other towards self.
        static Collision MakeCollision(Collider self, Collider other)
        {
            self.GetBox(out Vector3 smin, out Vector3 smax);
            other.GetBox(out Vector3 omin, out Vector3 omax);
            float[] c = new float[3], n = new float[3];
            int axis = 1;
            float least = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float lo = Math.Max(Get(smin, i), Get(omin, i)), hi = Math.Min(Get(smax, i), Get(omax, i));
                c[i] = (lo + hi) / 2f;
                if (hi - lo < least) { least = hi - lo; axis = i; }
            }
            float diff = (Get(smin, axis) + Get(smax, axis)) - (Get(omin, axis) + Get(omax, axis));
            n[axis] = diff < 0f ? -1f : 1f;
            ContactPoint cp = new ContactPoint
            {
                point = new Vector3(c[0], c[1], c[2]),
                normal = new Vector3(n[0], n[1], n[2]),
                thisCollider = self,
                otherCollider = other
            };
            return new Collision(other, new[] { cp });
        }

        // Unordered pair of colliders, compared by reference.
        struct Pair
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
        }

        sealed class PairComparer : IEqualityComparer<Pair>
        {
            public bool Equals(Pair x, Pair y) =>
                (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
            public int GetHashCode(Pair p) => RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
        }
    }
}
