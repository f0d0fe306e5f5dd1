// Stand-in for Unity (UnityEngine): Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        bool m_Enabled = true;
        public bool isTrigger;
        [NonSerialized] int m_Id;
        static int s_NextId;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        internal int Id => m_Id != 0 ? m_Id : (m_Id = ++s_NextId);
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal abstract Shape WorldShape();

        public Bounds bounds => WorldShape().Bounds;
        public Vector3 ClosestPoint(Vector3 position) => WorldShape().ClosestPoint(position);

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            Vector3 min = b.min, max = b.max;
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!WorldShape().Cast(ray.origin, ray.direction, 0f, out float t, out Vector3 n, out _) || t > maxDistance) return false;
            hitInfo = new RaycastHit(this, ray.origin + ray.direction * t, n, t);
            return true;
        }

        internal static float MaxAbs(float x, float y) => Math.Max(Math.Abs(x), Math.Abs(y));

        internal Shape CapsuleShape(Vector3 center, float radius, float height, int direction)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float axisScale = Math.Abs(Shape.Get(s, direction));
            float radial = MaxAbs(Shape.Get(s, (direction + 1) % 3), Shape.Get(s, (direction + 2) % 3));
            float r = radius * radial, half = Math.Max(height * axisScale * 0.5f - r, 0f);
            Vector3 c = t.TransformPoint(center), axis = t.rotation * Shape.Axis(direction) * half;
            return Shape.Capsule(c - axis, c + axis, r);
        }

        internal Shape BoxShape(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            Vector3 h = Vector3.Scale(size, t.lossyScale) * 0.5f;
            return Shape.Box(t.TransformPoint(center), t.rotation, new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Shape WorldShape() => BoxShape(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape.Sphere(transform.TransformPoint(center), radius * Math.Max(Math.Abs(s.x), MaxAbs(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        internal override Shape WorldShape() => CapsuleShape(center, radius, height, direction);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        internal override Shape WorldShape()
        {
            // Any mesh collides as the box around its bounds, and a missing mesh gives a unit box.
            // In Unity, the mesh's triangles or convex hull are used, and a MeshCollider without a
            // mesh collides with nothing.
            if (sharedMesh == null) return BoxShape(Vector3.zero, Vector3.one);
            Bounds b = sharedMesh.bounds;
            return BoxShape(b.center, b.size);
        }
    }
}
