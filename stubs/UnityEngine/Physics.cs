// Plain stand-in for Unity's UnityEngine physics (Rigidbody, colliders, Physics queries, layers),
// written from what the game's scripts call: a small fixed-step integrator with box colliders
// taken as world-aligned boxes.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has Acceleration and VelocityChange modes; this stub has only Force and Impulse.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    public static class LayerMask
    {
        /// <summary>
        /// The project's layer names, as its settings would hold them.
        /// </summary>
        public static string[] layerNames = { "Default" };

        public static int NameToLayer(string name) { return System.Array.IndexOf(layerNames, name); }
    }

    public class Rigidbody : Component
    {
        public float mass           = 1f;
        public float drag;
        public float angularDrag    = 0.05f;
        public bool useGravity      = true;
        public bool isKinematic;
        public Vector3 velocity, angularVelocity, centerOfMass;
        Vector3 force, torque;

        Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

        /// <summary>
        /// Scalar inertia of a solid box as large as the body's colliders.
        /// </summary>
        float inertia
        {
            get
            {
                BoxCollider box = GetComponent<BoxCollider>();
                Vector3 s = box == null ? new Vector3(1, 1, 1) : box.size;
                // Unity keeps a per-axis inertia tensor built from all of the body's colliders.
                // This stub uses one scalar, mass times the squared size over 12, taken from the
                // first BoxCollider only, or from a unit cube when there is none.
                return mass * s.sqrMagnitude / 12f;
            }
        }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse) velocity = velocity + f / mass;
            else force = force + f;
        }

        public void AddForceAtPosition(Vector3 f, Vector3 point, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            Vector3 t = Vector3.Cross(point - worldCenterOfMass, f);
            if (mode == ForceMode.Impulse) angularVelocity = angularVelocity + t / inertia;
            else torque = torque + t;
        }

        public void AddRelativeTorque(Vector3 t) { torque = torque + transform.rotation * t; }

        /// <summary>
        /// A kinematic body stands still and loses its velocities.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                velocity        = Vector3.zero;
                angularVelocity = Vector3.zero;
            }
            else
            {
                Vector3 com     = worldCenterOfMass;
                velocity        = (velocity + (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt) * System.Math.Max(0f, 1f - drag * dt);
                angularVelocity = (angularVelocity + torque / inertia * dt) * System.Math.Max(0f, 1f - angularDrag * dt);
                float angle     = angularVelocity.magnitude * dt * 57.29578f;
                if (angle > 0) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation;
                transform.position = com + velocity * dt - transform.rotation * centerOfMass;
            }
            force   = Vector3.zero;
            torque  = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;

        internal virtual Vector3 min { get { return transform.position; } }
        internal virtual Vector3 max { get { return transform.position; } }
    }

    /// <summary>
    /// Its world box is the axis-aligned box around the rotated box.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        Vector3 extents
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector3 a = r * new Vector3(size.x / 2, 0, 0), b = r * new Vector3(0, size.y / 2, 0), c = r * new Vector3(0, 0, size.z / 2);
                return new Vector3(System.Math.Abs(a.x) + System.Math.Abs(b.x) + System.Math.Abs(c.x),
                                   System.Math.Abs(a.y) + System.Math.Abs(b.y) + System.Math.Abs(c.y),
                                   System.Math.Abs(a.z) + System.Math.Abs(b.z) + System.Math.Abs(c.z));
            }
        }

        /// <summary>
        /// Unity scales a BoxCollider's center and size by the transform's lossyScale and collides
        /// the rotated box itself. This stub ignores scale and tests the axis-aligned box around
        /// it.
        /// </summary>
        Vector3 middle { get { return transform.position + transform.rotation * center; } }
        internal override Vector3 min { get { return middle - extents; } }
        internal override Vector3 max { get { return middle + extents; } }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
    }

    /// <summary>
    /// Unity's RaycastHit also carries point, normal and collider; this stub fills only distance.
    /// </summary>
    public struct RaycastHit
    {
        public float distance;
    }

    /// <summary>
    /// Queries skip triggers, as the project's physics setting.
    /// </summary>
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void Clear() { contacts.Clear(); }

        static List<Collider> Live()
        {
            List<Collider> live = new List<Collider>();
            foreach (Component c in Engine.components)
            {
                if (c is Collider && c.gameObject.activeInHierarchy) live.Add((Collider)c);
            }
            return live;
        }

        static float[] Axes(Vector3 v) { return new float[] { v.x, v.y, v.z }; }

        static Vector3 Axis(int i, float f) { return new Vector3(i == 0 ? f : 0, i == 1 ? f : 0, i == 2 ? f : 0); }

        /// <summary>
        /// Moves each body, then sends trigger and collision messages for the pairs that start or
        /// end touching, and pushes bodies out of solid colliders the shortest way.
        /// </summary>
        internal static void Simulate(float dt)
        {
            List<Collider> live = Live();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();

            foreach (Component component in Engine.components.ToArray())
            {
                Rigidbody body = component as Rigidbody;
                if (body == null || !body.gameObject.activeInHierarchy) continue;
                body.Integrate(dt);

                foreach (Collider a in live)
                {
                    if (a.gameObject != body.gameObject) continue;
                    foreach (Collider c in live)
                    {
                        if (c.gameObject == body.gameObject) continue;
                        float[] amin = Axes(a.min), amax = Axes(a.max), cmin = Axes(c.min), cmax = Axes(c.max);
                        int least   = 0;
                        float[] overlap = new float[3];
                        for (int i = 0; i < 3; i++)
                        {
                            overlap[i] = System.Math.Min(amax[i], cmax[i]) - System.Math.Max(amin[i], cmin[i]);
                            if (overlap[i] < overlap[least]) least = i;
                        }
                        bool trigger = a.isTrigger || c.isTrigger;
                        if (overlap[least] <= (trigger ? 0f : -0.01f) || (!trigger && body.isKinematic)) continue;

                        now.Add((a, c));
                        if (trigger)
                        {
                            if (!contacts.Contains((a, c)))
                            {
                                Engine.SendToObject(a.gameObject, "OnTriggerEnter", c);
                                Engine.SendToObject(c.gameObject, "OnTriggerEnter", a);
                            }
                            continue;
                        }

                        float side  = amin[least] + amax[least] > cmin[least] + cmax[least] ? 1f : -1f;
                        Vector3 normal = Axis(least, side);
                        if (overlap[least] > 0)
                        {
                            body.transform.position = body.transform.position + normal * overlap[least];
                        }
                        float into  = Vector3.Dot(body.velocity, normal);
                        if (into < 0) body.velocity = body.velocity - normal * into;

                        if (!contacts.Contains((a, c)))
                        {
                            Vector3 point = new Vector3((System.Math.Max(amin[0], cmin[0]) + System.Math.Min(amax[0], cmax[0])) / 2,
                                                        (System.Math.Max(amin[1], cmin[1]) + System.Math.Min(amax[1], cmax[1])) / 2,
                                                        (System.Math.Max(amin[2], cmin[2]) + System.Math.Min(amax[2], cmax[2])) / 2);
                            Engine.SendToObject(a.gameObject, "OnCollisionEnter", new Collision { collider = c, contacts = new[] { new ContactPoint { point = point, normal = normal } } });
                            Engine.SendToObject(c.gameObject, "OnCollisionEnter", new Collision { collider = a, contacts = new[] { new ContactPoint { point = point, normal = -normal } } });
                        }
                    }
                }
            }

            // Unity also sends OnCollisionExit and the OnTriggerStay and OnCollisionStay messages;
            // this stub sends only OnTriggerExit.
            foreach ((Collider, Collider) pair in contacts)
            {
                if (!now.Contains(pair) && (pair.Item1.isTrigger || pair.Item2.isTrigger)
                    && pair.Item1.gameObject.activeInHierarchy && pair.Item2.gameObject.activeInHierarchy)
                {
                    Engine.SendToObject(pair.Item1.gameObject, "OnTriggerExit", pair.Item2);
                    Engine.SendToObject(pair.Item2.gameObject, "OnTriggerExit", pair.Item1);
                }
            }
            contacts = now;
        }

        /// <summary>
        /// Nearest solid collider on a layer in the mask along the ray, not one that holds the
        /// origin.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            float[] o = Axes(origin), d = Axes(direction.normalized);
            foreach (Collider c in Live())
            {
                if (c.isTrigger || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                float[] lo = Axes(c.min), hi = Axes(c.max);
                float near = 0, far = maxDistance;
                bool inside = true;
                for (int i = 0; i < 3; i++)
                {
                    inside &= o[i] > lo[i] && o[i] < hi[i];
                    if (System.Math.Abs(d[i]) < 1e-9f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i]) far = -1;
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    near    = System.Math.Max(near, System.Math.Min(t1, t2));
                    far     = System.Math.Min(far, System.Math.Max(t1, t2));
                }
                if (!inside && near <= far && near < hit.distance) hit.distance = near;
            }
            return hit.distance <= maxDistance;
        }

        /// <summary>
        /// Solid colliders that the sphere touches.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> found = new List<Collider>();
            float[] p = Axes(position);
            foreach (Collider c in Live())
            {
                float[] lo = Axes(c.min), hi = Axes(c.max);
                float sq = 0;
                for (int i = 0; i < 3; i++)
                {
                    float gap = System.Math.Max(0, System.Math.Max(lo[i] - p[i], p[i] - hi[i]));
                    sq += gap * gap;
                }
                if (!c.isTrigger && sq <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
