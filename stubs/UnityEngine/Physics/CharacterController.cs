// Stand-in for Unity (UnityEngine): CharacterController (capsule sweep-and-slide movement).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public float slopeLimit = 45f;
        public float stepOffset = 0.3f;
        public float skinWidth = 0.08f;
        public bool detectCollisions = true;

        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] CollisionFlags m_Flags;

        public Vector3 velocity => m_Velocity;
        public bool isGrounded => (m_Flags & CollisionFlags.Below) != 0;
        public CollisionFlags collisionFlags => m_Flags;

        internal override Shape WorldShape() => CapsuleShape(center, radius, height, 1);

        CollisionFlags Classify(Shape s, Vector3 point)
        {
            float bottom = Math.Min(s.a.y, s.b.y), top = Math.Max(s.a.y, s.b.y);
            return point.y < bottom - 1e-4f ? CollisionFlags.Below : point.y > top + 1e-4f ? CollisionFlags.Above : CollisionFlags.Sides;
        }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            Transform t = transform;
            Vector3 start = t.position, remaining = motion;
            CollisionFlags flags = CollisionFlags.None;
            var hits = new List<ControllerColliderHit>();
            // Move never reads slopeLimit or stepOffset, so every hit is simply slid along. Unlike
            // Unity, the controller does not climb steps or treat steep slopes as walls.
            for (int iter = 0; iter < 5; iter++)
            {
                float dist = remaining.magnitude;
                if (dist < 1e-6f) break;
                Vector3 dir = remaining / dist;
                Shape s = WorldShape();
                if (!Physics.SweepCapsule(this, s.a, s.b, s.r + skinWidth, dir, dist, out float hitDist, out Vector3 n, out Vector3 point, out Collider other))
                {
                    t.position += remaining;
                    break;
                }
                float move = Math.Max(0f, hitDist - 1e-3f);
                t.position += dir * move;
                flags |= Classify(s, point);
                hits.Add(new ControllerColliderHit { m_Controller = this, m_Collider = other, m_Point = point, m_Normal = n, m_MoveDirection = dir, m_MoveLength = move });
                remaining -= dir * move;
                float into = Vector3.Dot(remaining, n);
                if (into < 0f) remaining -= n * into;
            }
            for (int pass = 0; pass < 3; pass++)
            {
                bool pushed = false;
                Shape s = WorldShape();
                s.r += skinWidth;
                foreach (Collider c in new List<Collider>(Engine.LiveComponents<Collider>()))
                {
                    if (!Physics.SolidFor(this, c)) continue;
                    Shape o = c.WorldShape();
                    if (!Physics.Near(s.Bounds, o.Bounds, 0f) || !Shape.Contact(s, o, 0f, out Vector3 n, out float depth, out Vector3 point) || depth <= 1e-5f) continue;
                    t.position += n * (depth + 1e-3f);
                    flags |= Classify(s, point);
                    s = WorldShape(); s.r += skinWidth;
                    pushed = true;
                }
                if (!pushed) break;
            }
            m_Flags = flags;
            float dt = Time.deltaTime;
            m_Velocity = dt > 0f ? (t.position - start) / dt : Vector3.zero;
            foreach (ControllerColliderHit hit in hits) gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
            return flags;
        }
    }
}
