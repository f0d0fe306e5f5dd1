// Stand-in for Unity (UnityEngine): Physics queries and the fixed-step simulation with trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool autoSyncTransforms { get; set; }
        public static float defaultContactOffset { get; set; } = 0.01f;
        /// <summary>
        /// SyncTransforms does nothing, and autoSyncTransforms is only stored. Every query and step
        /// here builds shapes from the current transforms, unlike Unity, which buffers transform
        /// changes until they are synced to the physics scene.
        /// </summary>
        public static void SyncTransforms() { }

        static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();
        static readonly int[] s_LayerIgnore = new int[32];
        static Dictionary<long, Pair> s_Contacts = new Dictionary<long, Pair>(), s_NextContacts = new Dictionary<long, Pair>();
        static readonly List<RaycastHit> s_Hits = new List<RaycastHit>();

        class Pair
        {
            public Collider a, b;
            public bool trigger;
            public Collision forA, forB;
        }

        internal static void ResetState()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
            s_IgnoredPairs.Clear();
            Array.Clear(s_LayerIgnore);
            s_Contacts.Clear();
        }

        static long Key(Collider a, Collider b)
        {
            long x = a.Id, y = b.Id;
            return x < y ? (x << 32) | y : (y << 32) | x;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) s_IgnoredPairs.Add(Key(collider1, collider2)); else s_IgnoredPairs.Remove(Key(collider1, collider2));
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => s_IgnoredPairs.Contains(Key(collider1, collider2));

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_LayerIgnore[layer1] |= 1 << layer2; s_LayerIgnore[layer2] |= 1 << layer1; }
            else { s_LayerIgnore[layer1] &= ~(1 << layer2); s_LayerIgnore[layer2] &= ~(1 << layer1); }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (s_LayerIgnore[layer1] & (1 << layer2)) != 0;

        internal static bool CanCollide(Collider a, Collider b) =>
            !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) && (s_IgnoredPairs.Count == 0 || !s_IgnoredPairs.Contains(Key(a, b)));

        static bool Accept(Collider c, int mask, QueryTriggerInteraction q) =>
            c.enabled && (mask & (1 << c.gameObject.layer)) != 0 &&
            (!c.isTrigger || q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers));

        // Casts a sphere of radius (0 for a ray) and fills s_Hits sorted by distance.
        static int Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask, QueryTriggerInteraction q, bool initialOverlaps)
        {
            s_Hits.Clear();
            float len = direction.magnitude;
            if (len < 1e-12f) return 0;
            Vector3 d = direction / len;
            foreach (Collider c in Engine.LiveComponents<Collider>())
            {
                if (!Accept(c, mask, q)) continue;
                Shape shape = c.WorldShape();
                if (!RayHitsBox(origin, d, shape.Bounds, radius, maxDistance)) continue;
                if (shape.Cast(origin, d, radius, out float t, out Vector3 n, out bool inside))
                {
                    if (t <= maxDistance) s_Hits.Add(new RaycastHit(c, origin + d * t - n * radius, n, t));
                }
                else if (inside && initialOverlaps && radius > 0f) s_Hits.Add(new RaycastHit(c, Vector3.zero, -d, 0f));
            }
            s_Hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return s_Hits.Count;
        }

        static bool RayHitsBox(Vector3 o, Vector3 d, Bounds b, float pad, float maxDistance)
        {
            Vector3 c = b.center, e = b.extents + Vector3.one * (pad + 1e-4f);
            float tmin = 0f, tmax = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float oi = Shape.Get(o, i) - Shape.Get(c, i), di = Shape.Get(d, i), ei = Shape.Get(e, i);
                if (Math.Abs(di) < 1e-12f) { if (Math.Abs(oi) > ei) return false; continue; }
                float t1 = (-ei - oi) / di, t2 = (ei - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            return true;
        }

        static bool First(out RaycastHit hit)
        {
            hit = s_Hits.Count > 0 ? s_Hits[0] : default;
            return s_Hits.Count > 0;
        }

        static int Copy(RaycastHit[] results)
        {
            int n = Math.Min(results.Length, s_Hits.Count);
            for (int i = 0; i < n; i++) results[i] = s_Hits[i];
            return n;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false) > 0;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false);
            return First(out hitInfo);
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false);
            return s_Hits.ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false);
            return Copy(results);
        }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastNonAlloc(ray.origin, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, false);
            return First(out hitInfo);
        }
        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(ray.origin, radius, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, true);
            return s_Hits.ToArray();
        }
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, true);
            return Copy(results);
        }
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastNonAlloc(ray.origin, radius, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);

        static readonly List<Collider> s_Overlaps = new List<Collider>();

        static int Overlap(Vector3 position, float radius, int mask, QueryTriggerInteraction q)
        {
            s_Overlaps.Clear();
            foreach (Collider c in Engine.LiveComponents<Collider>())
                if (Accept(c, mask, q) && c.WorldShape().Distance(position, radius) <= 0f) s_Overlaps.Add(c);
            return s_Overlaps.Count;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Overlap(position, radius, layerMask, queryTriggerInteraction);
            return s_Overlaps.ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int n = Math.Min(Overlap(position, radius, layerMask, queryTriggerInteraction), results.Length);
            for (int i = 0; i < n; i++) results[i] = s_Overlaps[i];
            return n;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(position, radius, layerMask, queryTriggerInteraction) > 0;

        // ---- simulation ----

        internal static bool DetectsCollisions(Collider c, Rigidbody body) =>
            (body == null || body.detectCollisions) && !(c is CharacterController cc && !cc.detectCollisions);

        static readonly List<Collider> s_Colliders = new List<Collider>();
        static readonly List<Rigidbody> s_BodyOf = new List<Rigidbody>();
        static readonly List<Shape> s_Shapes = new List<Shape>();
        static readonly List<Bounds> s_Bounds = new List<Bounds>();

        /// <summary>
        /// Contacts are tested only at the positions reached after integration, so nothing is done
        /// like Unity's continuous collision detection. A fast body can pass through a thin
        /// collider within one step.
        /// </summary>
        public static void Simulate(float step)
        {
            if (step <= 0f) return;
            foreach (Rigidbody rb in new List<Rigidbody>(Engine.LiveComponents<Rigidbody>())) rb.Integrate(step);

            s_Colliders.Clear(); s_BodyOf.Clear(); s_Shapes.Clear(); s_Bounds.Clear();
            foreach (Collider c in Engine.LiveComponents<Collider>())
            {
                if (!c.enabled) continue;
                Rigidbody rb = c.attachedRigidbody;
                if (!DetectsCollisions(c, rb)) continue;
                Shape shape = c.WorldShape();
                s_Colliders.Add(c); s_BodyOf.Add(rb); s_Shapes.Add(shape); s_Bounds.Add(shape.Bounds);
            }
            int count = s_Colliders.Count;
            s_NextContacts.Clear();
            for (int i = 0; i < count; i++)
            {
                Collider ci = s_Colliders[i];
                Rigidbody bi = s_BodyOf[i];
                bool dynI = bi != null || ci is CharacterController;
                if (!dynI) continue;
                for (int j = 0; j < count; j++)
                {
                    if (j == i) continue;
                    Collider cj = s_Colliders[j];
                    Rigidbody bj = s_BodyOf[j];
                    bool dynJ = bj != null || cj is CharacterController;
                    if (dynJ && j < i) continue;
                    if (bi != null && bi == bj) continue;
                    bool trigger = ci.isTrigger || cj.isTrigger;
                    if (!trigger && !((bi != null && !bi.isKinematic) || (bj != null && !bj.isKinematic))) continue;
                    if (!CanCollide(ci, cj)) continue;
                    if (!Near(s_Bounds[i], s_Bounds[j], defaultContactOffset)) continue;
                    if (!Shape.Contact(s_Shapes[i], s_Shapes[j], trigger ? 0f : defaultContactOffset, out Vector3 n, out float depth, out Vector3 point)) continue;
                    var pair = new Pair { a = ci, b = cj, trigger = trigger };
                    // Resolution only moves positions and changes linear velocity. Unlike Unity,
                    // bodies never gain rotation from a contact, and no bounciness from a physic
                    // material is applied.
                    if (!trigger) Resolve(pair, i, j, n, depth, point);
                    s_NextContacts[Key(ci, cj)] = pair;
                }
            }

            var messages = new List<(Collider, Collider, string, object, object)>();
            foreach (var kv in s_NextContacts)
            {
                Pair p = kv.Value;
                string stage = s_Contacts.ContainsKey(kv.Key) ? "Stay" : "Enter";
                messages.Add((p.a, p.b, (p.trigger ? "OnTrigger" : "OnCollision") + stage, p.trigger ? p.b : p.forA, p.trigger ? p.a : p.forB));
            }
            foreach (var kv in s_Contacts)
            {
                Pair p = kv.Value;
                if (s_NextContacts.ContainsKey(kv.Key) || !Live(p.a) || !Live(p.b)) continue;
                messages.Add((p.a, p.b, (p.trigger ? "OnTrigger" : "OnCollision") + "Exit", p.trigger ? p.b : p.forA, p.trigger ? p.a : p.forB));
            }
            (s_Contacts, s_NextContacts) = (s_NextContacts, s_Contacts);
            foreach (var (a, b, name, argA, argB) in messages)
            {
                Send(a, name, argA);
                Send(b, name, argB);
            }
        }

        internal static bool Near(Bounds a, Bounds b, float slack)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents + Vector3.one * slack;
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
        }

        static bool Live(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        static void Send(Collider c, string message, object arg)
        {
            if (c == null) return;
            GameObject go = c.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Vector3 VelocityOf(Collider c, Rigidbody rb) =>
            rb != null ? rb.velocity : c is CharacterController cc ? cc.velocity : Vector3.zero;

        // Pushes the movable side(s) apart along n (which moves i out of j) and removes the approaching velocity, with friction.
        static void Resolve(Pair pair, int i, int j, Vector3 n, float depth, Vector3 point)
        {
            Collider ci = s_Colliders[i], cj = s_Colliders[j];
            Rigidbody bi = s_BodyOf[i], bj = s_BodyOf[j];
            Vector3 vi = VelocityOf(ci, bi), vj = VelocityOf(cj, bj);
            float wi = bi != null && !bi.isKinematic ? 1f / bi.mass : 0f, wj = bj != null && !bj.isKinematic ? 1f / bj.mass : 0f;
            float w = wi + wj;
            Vector3 impulse = Vector3.zero;
            if (w > 0f)
            {
                if (wi > 0f && depth > 0f) Push(bi, n * (depth * wi / w));
                if (wj > 0f && depth > 0f) Push(bj, -n * (depth * wj / w));
                Vector3 rel = vi - vj;
                float vn = Vector3.Dot(rel, n);
                if (vn < 0f)
                {
                    float jn = -vn / w;
                    Vector3 tangent = rel - n * vn;
                    float vt = tangent.magnitude;
                    // Friction is capped at a fixed 0.6 times the normal impulse for every pair.
                    // Unity instead combines the friction values of the colliders' physic
                    // materials.
                    float jt = Math.Min(vt / w, 0.6f * jn);
                    impulse = n * jn - (vt > 1e-6f ? tangent / vt * jt : Vector3.zero);
                    if (wi > 0f) bi.velocity += impulse * wi;
                    if (wj > 0f) bj.velocity -= impulse * wj;
                }
            }
            pair.forA = new Collision { m_Collider = cj, m_Body = bj, m_RelativeVelocity = vj - vi, m_Impulse = impulse,
                m_Contacts = new[] { new ContactPoint(point, n, ci, cj, -depth) } };
            pair.forB = new Collision { m_Collider = ci, m_Body = bi, m_RelativeVelocity = vi - vj, m_Impulse = -impulse,
                m_Contacts = new[] { new ContactPoint(point, -n, cj, ci, -depth) } };
        }

        static void Push(Rigidbody body, Vector3 offset)
        {
            body.transform.position += offset;
            for (int k = 0; k < s_Colliders.Count; k++)
                if (s_BodyOf[k] == body) { s_Shapes[k] = s_Colliders[k].WorldShape(); s_Bounds[k] = s_Shapes[k].Bounds; }
        }

        // Sweeps a capsule (core a-b, radius r) along dir for dist against solid colliders; used by CharacterController.
        internal static bool SweepCapsule(CharacterController self, Vector3 a, Vector3 b, float r, Vector3 dir, float dist,
            out float hitDistance, out Vector3 normal, out Vector3 point, out Collider hitCollider)
        {
            hitDistance = float.PositiveInfinity; normal = Vector3.zero; point = Vector3.zero; hitCollider = null;
            int spheres = Math.Max(1, (int)Math.Ceiling((b - a).magnitude / Math.Max(r, 1e-3f)));
            Bounds swept = Shape.Capsule(a, b, r).Bounds;
            swept.Encapsulate(Shape.Capsule(a + dir * dist, b + dir * dist, r).Bounds);
            foreach (Collider c in Engine.LiveComponents<Collider>())
            {
                if (!SolidFor(self, c)) continue;
                Shape s = c.WorldShape();
                if (!Near(s.Bounds, swept, 0f)) continue;
                for (int k = 0; k <= spheres; k++)
                {
                    Vector3 p = Vector3.Lerp(a, b, k / (float)spheres);
                    if (s.Cast(p, dir, r, out float t, out Vector3 n, out _) && t <= dist && t < hitDistance)
                    {
                        hitDistance = t; normal = n; point = p + dir * t - n * r; hitCollider = c;
                    }
                }
            }
            return hitCollider != null;
        }

        internal static bool SolidFor(CharacterController self, Collider c)
        {
            if (c == self || !c.enabled || c.isTrigger) return false;
            for (Transform t = c.transform; t != null; t = t.parent) if (t == self.transform) return false;
            return DetectsCollisions(c, c.attachedRigidbody) && CanCollide(self, c);
        }
    }
}
