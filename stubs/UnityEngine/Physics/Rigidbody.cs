// Stand-in for Unity (UnityEngine): Rigidbody (integration, forces, sleeping).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        public bool detectCollisions = true;
        public RigidbodyConstraints constraints;
        public float maxAngularVelocity = 7f;
        Vector3 m_CenterOfMass;
        bool m_CenterOfMassSet;

        [NonSerialized] Vector3 m_Velocity, m_AngularVelocity, m_Accel, m_DeltaV, m_AngAccel, m_DeltaW;
        [NonSerialized] bool m_Sleeping, m_HasMovePosition, m_HasMoveRotation;
        [NonSerialized] Vector3 m_MovePosition;
        [NonSerialized] Quaternion m_MoveRotation;

        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; m_Sleeping = false; } }
        public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; m_Sleeping = false; } }
        /// <summary>
        /// Setting position or rotation writes the transform at once, whereas in Unity the body is
        /// moved and the transform follows at the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public Vector3 centerOfMass
        {
            get
            {
                if (m_CenterOfMassSet) return m_CenterOfMass;
                Vector3 sum = Vector3.zero;
                int n = 0;
                foreach (Collider c in AttachedColliders()) { sum += c.bounds.center; n++; }
                // With no explicit value, the centre of mass is the plain average of the attached
                // colliders' bounds centres, not weighted by size, whereas Unity derives it from
                // the colliders' shapes and volumes. With no colliders it is the origin.
                return n == 0 ? Vector3.zero : Quaternion.Inverse(transform.rotation) * (sum / n - transform.position);
            }
            set { m_CenterOfMass = value; m_CenterOfMassSet = true; }
        }

        public Vector3 worldCenterOfMass => transform.position + transform.rotation * centerOfMass;

        internal List<Collider> AttachedColliders()
        {
            var list = new List<Collider>();
            foreach (Collider c in GetComponentsInChildren<Collider>())
                if (c.enabled && !c.isTrigger && c.attachedRigidbody == this) list.Add(c);
            return list;
        }

        public void Sleep() { m_Sleeping = true; m_Velocity = m_AngularVelocity = Vector3.zero; }
        public void WakeUp() => m_Sleeping = false;
        /// <summary>
        /// Bodies here only fall asleep through Sleep and wake through a velocity setter, WakeUp or
        /// an added force, while Unity also puts slow-moving bodies to sleep on its own.
        /// </summary>
        public bool IsSleeping() => m_Sleeping;

        public void MovePosition(Vector3 position) { m_MovePosition = position; m_HasMovePosition = true; }
        public void MoveRotation(Quaternion rot) { m_MoveRotation = rot; m_HasMoveRotation = true; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            m_Sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: m_Accel += force / mass; break;
                case ForceMode.Acceleration: m_Accel += force; break;
                case ForceMode.Impulse: m_DeltaV += force / mass; break;
                default: m_DeltaV += force; break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeForce(new Vector3(x, y, z), mode);

        Vector3 InverseInertia(Vector3 torque)
        {
            Bounds b = default;
            bool any = false;
            foreach (Collider c in AttachedColliders())
            {
                if (!any) { b = c.bounds; any = true; } else b.Encapsulate(c.bounds);
            }
            // Torque is divided per world axis by the inertia of a solid box the size of the
            // combined world-space collider bounds (a unit cube if there are none), whereas Unity
            // uses the body's inertia tensor and its rotation.
            Vector3 s = any ? b.size : Vector3.one;
            float k = mass / 12f;
            return new Vector3(torque.x / Math.Max(k * (s.y * s.y + s.z * s.z), 1e-4f),
                               torque.y / Math.Max(k * (s.x * s.x + s.z * s.z), 1e-4f),
                               torque.z / Math.Max(k * (s.x * s.x + s.y * s.y), 1e-4f));
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            m_Sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: m_AngAccel += InverseInertia(torque); break;
                case ForceMode.Acceleration: m_AngAccel += torque; break;
                case ForceMode.Impulse: m_DeltaW += InverseInertia(torque); break;
                default: m_DeltaW += torque; break;
            }
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeTorque(new Vector3(x, y, z), mode);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 com = worldCenterOfMass, closest = com;
            float dist = (com - explosionPosition).magnitude;
            foreach (Collider c in AttachedColliders())
            {
                Vector3 p = c.ClosestPoint(explosionPosition);
                float d = (p - explosionPosition).magnitude;
                if (d < dist) { dist = d; closest = p; }
            }
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = com - (explosionPosition - Vector3.up * upwardsModifier);
            dir = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.up;
            AddForceAtPosition(dir * (explosionForce * falloff), closest, mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) => m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);

        static Vector3 Freeze(Vector3 v, RigidbodyConstraints c, RigidbodyConstraints fx, RigidbodyConstraints fy, RigidbodyConstraints fz) =>
            new Vector3((c & fx) != 0 ? 0 : v.x, (c & fy) != 0 ? 0 : v.y, (c & fz) != 0 ? 0 : v.z);

        internal void Integrate(float dt)
        {
            Transform t = transform;
            if (m_HasMovePosition) { t.position = m_MovePosition; m_HasMovePosition = false; }
            if (m_HasMoveRotation) { t.rotation = m_MoveRotation; m_HasMoveRotation = false; }
            Vector3 accel = m_Accel, dv = m_DeltaV, angAccel = m_AngAccel, dw = m_DeltaW;
            m_Accel = m_DeltaV = m_AngAccel = m_DeltaW = Vector3.zero;
            if (isKinematic || m_Sleeping) return;
            if (useGravity) accel += Physics.gravity;
            Vector3 v = (m_Velocity + accel * dt + dv) * (1f / (1f + drag * dt));
            Vector3 w = (m_AngularVelocity + angAccel * dt + dw) * (1f / (1f + angularDrag * dt));
            v = Freeze(v, constraints, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
            w = Freeze(w, constraints, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            m_Velocity = v; m_AngularVelocity = w;
            float angle = w.magnitude * dt;
            if (angle > 1e-7f)
            {
                Vector3 com = worldCenterOfMass;
                Quaternion q = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, w / w.magnitude);
                t.rotation = q * t.rotation;
                t.position = com + q * (t.position - com);
            }
            if (v != Vector3.zero) t.position += v * dt;
        }
    }
}
