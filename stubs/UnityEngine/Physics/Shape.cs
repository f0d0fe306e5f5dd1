// Stand-in for Unity (UnityEngine): collider geometry (sphere, capsule, oriented box) for queries and contacts.
using System;

namespace UnityEngine
{
    internal struct Shape
    {
        public int kind;        // 0 sphere (point core), 1 capsule (segment core), 2 oriented box
        public Vector3 a, b;    // point / segment ends / box centre
        public Quaternion rot;  // box rotation
        public Vector3 half;    // box half extents
        public float r;         // radius around the core (0 for boxes)

        public static Shape Sphere(Vector3 c, float r) => new Shape { kind = 0, a = c, b = c, r = r, rot = Quaternion.identity };
        public static Shape Capsule(Vector3 a, Vector3 b, float r) => new Shape { kind = 1, a = a, b = b, r = r, rot = Quaternion.identity };
        public static Shape Box(Vector3 c, Quaternion rot, Vector3 half) => new Shape { kind = 2, a = c, b = c, rot = rot, half = half };

        internal static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        internal static Vector3 Axis(int i) => i == 0 ? new Vector3(1, 0, 0) : i == 1 ? new Vector3(0, 1, 0) : new Vector3(0, 0, 1);
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        public Bounds Bounds
        {
            get
            {
                if (kind == 2)
                {
                    Vector3 ext = Abs(rot * new Vector3(half.x, 0, 0)) + Abs(rot * new Vector3(0, half.y, 0)) + Abs(rot * new Vector3(0, 0, half.z));
                    return new Bounds(a, ext * 2f);
                }
                Vector3 min = Vector3.Min(a, b) - Vector3.one * r, max = Vector3.Max(a, b) + Vector3.one * r;
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal static Vector3 SegClosest(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l2 = Vector3.Dot(ab, ab);
            if (l2 < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
        }

        public Vector3 ToLocal(Vector3 p) => Quaternion.Inverse(rot) * (p - a);

        static Vector3 ClampBox(Vector3 l, Vector3 h) =>
            new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));

        public Vector3 CoreClosest(Vector3 p)
        {
            if (kind == 0) return a;
            if (kind == 1) return SegClosest(a, b, p);
            return a + rot * ClampBox(ToLocal(p), half);
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 q = CoreClosest(p), d = p - q;
            float m = d.magnitude;
            return m <= r ? p : q + d * (r / m);
        }

        // signed distance from p to the core inflated by extra
        public float Distance(Vector3 p, float extra)
        {
            if (kind != 2) return (p - CoreClosest(p)).magnitude - r - extra;
            Vector3 q = Abs(ToLocal(p)) - half;
            float outside = Vector3.Max(q, Vector3.zero).magnitude, inside = Math.Min(Math.Max(q.x, Math.Max(q.y, q.z)), 0f);
            return outside + inside - extra;
        }

        // Ray (unit d) against this shape inflated by extra. False when missed or when o starts inside (inside = true).
        public bool Cast(Vector3 o, Vector3 d, float extra, out float t, out Vector3 n, out bool inside)
        {
            t = 0; n = -d;
            inside = Distance(o, extra) < 0f;
            if (inside) return false;
            float R = r + extra;
            if (kind == 0)
            {
                if (!RaySphere(o, d, a, R, out t)) return false;
            }
            else if (kind == 1)
            {
                if (!RayCapsule(o, d, a, b, R, out t)) return false;
            }
            else
            {
                Quaternion inv = Quaternion.Inverse(rot);
                Vector3 lo = inv * (o - a), ld = inv * d;
                if (R <= 0f)
                {
                    if (!RayBox(lo, ld, half, out t, out Vector3 ln)) return false;
                    n = rot * ln;
                    return true;
                }
                float best = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                    if (RayBox(lo, ld, half + Axis(i) * R, out float tb, out _) && tb < best) best = tb;
                for (int i = 0; i < 3; i++)
                {
                    int j = (i + 1) % 3, k = (i + 2) % 3;
                    for (int s = 0; s < 4; s++)
                    {
                        Vector3 off = Axis(j) * (Get(half, j) * ((s & 1) == 0 ? -1 : 1)) + Axis(k) * (Get(half, k) * ((s & 2) == 0 ? -1 : 1));
                        Vector3 e = Axis(i) * Get(half, i);
                        if (RayCapsule(lo, ld, off - e, off + e, R, out float tc) && tc < best) best = tc;
                    }
                }
                if (float.IsPositiveInfinity(best)) return false;
                t = best;
            }
            Vector3 p = o + d * t, dir = p - CoreClosest(p);
            n = dir.sqrMagnitude > 1e-12f ? dir.normalized : -d;
            return true;
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float R, out float t)
        {
            t = 0;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - R * R;
            if (cc > 0f && b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = Math.Max(0f, -b - MathF.Sqrt(disc));
            return true;
        }

        static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float R, out float t)
        {
            float best = float.PositiveInfinity;
            if (RaySphere(o, d, a, R, out float t1)) best = t1;
            if (RaySphere(o, d, b, R, out float t2) && t2 < best) best = t2;
            Vector3 ba = b - a, oa = o - a;
            float L2 = Vector3.Dot(ba, ba);
            if (L2 > 1e-12f)
            {
                float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
                float A = L2 - bard * bard, B = L2 * Vector3.Dot(oa, d) - baoa * bard, C = L2 * Vector3.Dot(oa, oa) - baoa * baoa - R * R * L2;
                float h = B * B - A * C;
                if (A > 1e-9f && h >= 0f)
                {
                    float tc = (-B - MathF.Sqrt(h)) / A, y = baoa + tc * bard;
                    if (tc >= 0f && y >= 0f && y <= L2 && tc < best) best = tc;
                }
            }
            t = best;
            return !float.IsPositiveInfinity(best);
        }

        static bool RayBox(Vector3 o, Vector3 d, Vector3 h, out float t, out Vector3 n)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0; float sign = -1;
            t = 0; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i), di = Get(d, i), hi = Get(h, i);
                if (Math.Abs(di) < 1e-12f)
                {
                    if (Math.Abs(oi) > hi) return false;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; sign = di > 0 ? -1 : 1; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmax < 0f) return false;
            t = Math.Max(tmin, 0f);
            n = Axis(axis) * sign;
            return true;
        }

        // Closest points between segments p1q1 and p2q2 (Ericson, Real-Time Collision Detection 5.1.9).
        internal static void SegSeg(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, rr = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, rr), s, t;
            if (a <= 1e-12f && e <= 1e-12f) { c1 = p1; c2 = p2; return; }
            if (a <= 1e-12f) { s = 0; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, rr);
                if (e <= 1e-12f) { t = 0; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                    s = den != 0f ? Mathf.Clamp01((b * f - c * e) / den) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            c1 = p1 + d1 * s; c2 = p2 + d2 * t;
        }

        // Overlap of A and B: n is the direction that moves A out of B, depth how far, point on B's surface.
        // Also true when apart by less than slack (depth then negative).
        public static bool Contact(in Shape A, in Shape B, float slack, out Vector3 n, out float depth, out Vector3 point)
        {
            if (A.kind == 2 && B.kind == 2) return BoxBox(A, B, slack, out n, out depth, out point);
            if (A.kind == 2)
            {
                bool hit = Contact(B, A, slack, out n, out depth, out point);
                point -= n * depth;
                n = -n;
                return hit;
            }
            Vector3 pa, pb;
            if (B.kind == 2)
            {
                pa = SegClosest(A.a, A.b, B.a);
                pb = B.CoreClosest(pa);
                for (int i = 0; i < 8 && A.kind == 1; i++) { pa = SegClosest(A.a, A.b, pb); pb = B.CoreClosest(pa); }
            }
            else SegSeg(A.a, A.b, B.a, B.b, out pa, out pb);
            Vector3 dv = pa - pb;
            float dist = dv.magnitude, R = A.r + B.r;
            n = Vector3.up; depth = 0; point = pb;
            if (dist > 1e-5f)
            {
                if (dist >= R + slack) return false;
                n = dv / dist; depth = R - dist; point = pb + n * B.r;
                return true;
            }
            if (B.kind == 2)
            {
                Vector3 l = B.ToLocal(pa);
                int axis = 0; float least = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float gap = Get(B.half, i) - Math.Abs(Get(l, i));
                    if (gap < least) { least = gap; axis = i; }
                }
                n = B.rot * (Axis(axis) * (Get(l, axis) >= 0 ? 1 : -1));
                depth = least + A.r;
                point = pa + n * least;
                return true;
            }
            depth = R;
            return R > 0f;
        }

        static bool BoxBox(in Shape A, in Shape B, float slack, out Vector3 n, out float depth, out Vector3 point)
        {
            Span<Vector3> ax = stackalloc Vector3[6];
            for (int i = 0; i < 3; i++) { ax[i] = A.rot * Axis(i); ax[i + 3] = B.rot * Axis(i); }
            Vector3 t = A.a - B.a;
            depth = float.PositiveInfinity; n = Vector3.up; point = B.a;
            for (int k = 0; k < 15; k++)
            {
                Vector3 L = k < 6 ? ax[k] : Vector3.Cross(ax[(k - 6) / 3], ax[3 + (k - 6) % 3]);
                if (L.sqrMagnitude < 1e-8f) continue;
                L = L.normalized;
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++) { ra += Get(A.half, i) * Math.Abs(Vector3.Dot(ax[i], L)); rb += Get(B.half, i) * Math.Abs(Vector3.Dot(ax[i + 3], L)); }
                float dt = Vector3.Dot(t, L), o = ra + rb - Math.Abs(dt);
                if (o <= -slack) return false;
                if (k >= 6) o *= 1.001f;
                if (o < depth) { depth = o; n = dt < 0 ? -L : L; }
            }
            point = (A.CoreClosest(B.a) + B.CoreClosest(A.a)) * 0.5f;
            return true;
        }
    }
}
