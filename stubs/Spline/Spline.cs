// Stand-in for SuperSplines (Spline): Catmull-Rom/Hermite spline through the child transforms, arc-length parameter t in 0..1.
using System;
using UnityEngine;

public class Spline : MonoBehaviour
{
    public enum RotationMode { None, Tangent }

    public RotationMode rotationMode = RotationMode.Tangent;

    const int Samples = 32;
    [NonSerialized] Vector3[] points;
    [NonSerialized] Quaternion[] rotations;
    [NonSerialized] float[] table;
    [NonSerialized] SplineSegment[] segments;
    [NonSerialized] float length;

    public float Length { get { Refresh(); return length; } }
    public int SegmentCount { get { Refresh(); return segments.Length; } }
    public SplineSegment[] SplineSegments { get { Refresh(); return segments; } }

    public void UpdateSpline() => Build();

    public Vector3 GetPositionOnSpline(float t) { Refresh(); return Position(t); }

    public Vector3 GetTangentToSpline(float t)
    {
        Refresh();
        if (points.Length < 2) return transform.forward;
        Locate(t, out int s, out float u);
        return Tangent(s, u);
    }

    public Quaternion GetOrientationOnSpline(float t)
    {
        Refresh();
        if (points.Length == 0) return transform.rotation;
        if (points.Length == 1) return rotations[0];
        Locate(t, out int s, out float u);
        if (rotationMode != RotationMode.Tangent) return Quaternion.Slerp(rotations[s], rotations[s + 1], u);
        Vector3 up = Vector3.Lerp(rotations[s] * Vector3.up, rotations[s + 1] * Vector3.up, u);
        return Quaternion.LookRotation(Tangent(s, u), up.sqrMagnitude > 1e-8f ? up : Vector3.up);
    }

    public float GetClosestPointParam(Vector3 point, int iterations, float start = 0f, float end = 1f, float step = 0.01f) =>
        Closest(p => (p - point).sqrMagnitude, iterations, start, end, step);

    public float GetClosestPointParamOptimised(Vector3 point, int iterations, float start = 0f, float end = 1f, float step = 0.01f) =>
        GetClosestPointParam(point, iterations, start, end, step);

    // Distance to the ray's line, so a vertical ray finds the spline point straight above or below.
    public float GetClosestPointParamToRayOptimised(Ray ray, int iterations, float start = 0f, float end = 1f, float step = 0.01f)
    {
        Vector3 dir = ray.direction.normalized;
        return Closest(p => Vector3.Cross(dir, p - ray.origin).sqrMagnitude, iterations, start, end, step);
    }

    // Sample [start,end] every `step`, then `iterations` times sample the neighbourhood of the best point five times finer.
    float Closest(Func<Vector3, float> distance, int iterations, float start, float end, float step)
    {
        Refresh();
        start = Mathf.Clamp01(start);
        end = Mathf.Clamp01(end);
        if (end <= start || points.Length < 2) return start;
        float lo = start, hi = end, best = start, bestDistance = float.MaxValue;
        if (!(step > 0f) || (hi - lo) / step > 2000f) step = (hi - lo) / 2000f;
        for (int pass = 0; pass <= Math.Max(0, iterations); pass++)
        {
            int count = Mathf.CeilToInt((hi - lo) / step);
            for (int i = 0; i <= count; i++)
            {
                float t = Math.Min(lo + i * step, hi);
                float d = distance(Position(t));
                if (d < bestDistance) { bestDistance = d; best = t; }
            }
            lo = Math.Max(start, best - step);
            hi = Math.Min(end, best + step);
            step *= 0.2f;
        }
        return best;
    }

    void Refresh()
    {
        int n = transform.childCount;
        bool changed = points == null || points.Length != n;
        for (int i = 0; i < n && !changed; i++)
        {
            var c = transform.GetChild(i);
            changed = c.position != points[i] || c.rotation != rotations[i];
        }
        if (changed) Build();
    }

    void Build()
    {
        int n = transform.childCount;
        points = new Vector3[n];
        rotations = new Quaternion[n];
        for (int i = 0; i < n; i++)
        {
            var c = transform.GetChild(i);
            points[i] = c.position;
            rotations[i] = c.rotation;
        }
        int segmentCount = Math.Max(0, n - 1);
        table = new float[segmentCount * Samples + 1];
        float acc = 0f;
        Vector3 prev = n > 0 ? points[0] : Vector3.zero;
        for (int s = 0; s < segmentCount; s++)
            for (int k = 1; k <= Samples; k++)
            {
                Vector3 p = Evaluate(s, k / (float)Samples);
                acc += Vector3.Distance(prev, p);
                table[s * Samples + k] = acc;
                prev = p;
            }
        length = acc;
        segments = new SplineSegment[segmentCount];
        for (int s = 0; s < segmentCount; s++)
            segments[s] = new SplineSegment(table[s * Samples], table[(s + 1) * Samples] - table[s * Samples], length);
    }

    Vector3 Position(float t)
    {
        if (points.Length == 0) return transform.position;
        if (points.Length == 1) return points[0];
        Locate(t, out int s, out float u);
        return Evaluate(s, u);
    }

    // Arc length -> (segment, local parameter) by inverting the cumulative length table.
    void Locate(float t, out int segment, out float u)
    {
        float d = Mathf.Clamp01(t) * length;
        int lo = 0, hi = table.Length - 1;
        while (lo < hi)
        {
            int mid = (lo + hi) / 2;
            if (table[mid] < d) lo = mid + 1; else hi = mid;
        }
        float sample = 0f;
        if (lo > 0)
        {
            float a = table[lo - 1], b = table[lo];
            sample = lo - 1 + (b > a ? (d - a) / (b - a) : 0f);
        }
        segment = Math.Min((int)(sample / Samples), points.Length - 2);
        u = Mathf.Clamp01(sample / Samples - segment);
    }

    Vector3 NodeTangent(int i)
    {
        int last = points.Length - 1;
        if (i == 0) return points[1] - points[0];
        if (i == last) return points[last] - points[last - 1];
        return (points[i + 1] - points[i - 1]) * 0.5f;
    }

    Vector3 Evaluate(int s, float u)
    {
        float u2 = u * u, u3 = u2 * u;
        return points[s] * (2 * u3 - 3 * u2 + 1) + NodeTangent(s) * (u3 - 2 * u2 + u)
             + points[s + 1] * (-2 * u3 + 3 * u2) + NodeTangent(s + 1) * (u3 - u2);
    }

    Vector3 Tangent(int s, float u)
    {
        float u2 = u * u;
        Vector3 d = points[s] * (6 * u2 - 6 * u) + NodeTangent(s) * (3 * u2 - 4 * u + 1)
                  + points[s + 1] * (-6 * u2 + 6 * u) + NodeTangent(s + 1) * (3 * u2 - 2 * u);
        if (d.sqrMagnitude < 1e-12f) d = points[s + 1] - points[s];
        return d.normalized;
    }
}

public class SplineSegment
{
    public readonly float StartDistance, Length;
    readonly float splineLength;

    public SplineSegment(float startDistance, float length, float splineLength)
    {
        StartDistance = startDistance;
        Length = length;
        this.splineLength = splineLength;
    }

    public float ConvertSegmentToSplineParamter(float param) =>
        splineLength > 0f ? (StartDistance + Mathf.Clamp01(param) * Length) / splineLength : 0f;
}
