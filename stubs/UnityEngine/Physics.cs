// Stand-in for UnityEngine's physics (Unity is not available here), plain: raycasts against the colliders' world
// bounds, trigger and collision messages for overlapping bounds, Rigidbody integration of forces and velocity,
// joints that hold their values. There is no contact response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }
    public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float bounciness { get; set; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public class Collider : Component
    {
        bool m_enabled = true;
        PhysicMaterial m_material;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get { return m_material; } set { m_material = value; } }
        // Unity hands out an instance of the shared material
        public PhysicMaterial material
        {
            get { if (m_material == null) m_material = new PhysicMaterial("Default"); return m_material; }
            set { m_material = value; }
        }
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return worldbounds(new Bounds(Vector3.zero, Vector3.one)); } }
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }

        // the world axis-aligned box around a local box
        protected Bounds worldbounds(Bounds local)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 min = local.min, max = local.max;
            Bounds b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }
        internal bool live { get { return m_enabled && alive && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return worldbounds(new Bounds(center, size)); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { return worldbounds(new Bounds(center, Vector3.one * radius * 2)); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.one * radius * 2;
                s[direction] = Mathf.Max(height, radius * 2);
                return worldbounds(new Bounds(center, s));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public override Bounds bounds { get { return sharedMesh == null ? worldbounds(new Bounds()) : worldbounds(sharedMesh.bounds); } }
    }

    public struct RaycastHit
    {
        Collider m_Collider;
        float m_Distance;
        internal RaycastHit(Collider c, float distance) { m_Collider = c; m_Distance = distance; }
        public Collider collider { get { return m_Collider; } }
        public float distance { get { return m_Distance; } }
    }

    public class ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public class Rigidbody : Component
    {
        internal Vector3 force, torque;
        public float mass { get; set; } = 1f;
        public float drag { get; }
        public float angularDrag { get; } = 0.05f;
        public bool useGravity { get; } = true;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; } = 7f;
        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }
        public void AddTorque(Vector3 t, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: torque += t; break;
                case ForceMode.Acceleration: torque += t * mass; break;
                case ForceMode.Impulse: angularVelocity += t / mass; break;
                case ForceMode.VelocityChange: angularVelocity += t; break;
            }
        }
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(t), mode); }

        static Vector3 freeze(Vector3 v, RigidbodyConstraints c, int first)
        {
            for (int i = 0; i < 3; i++) if (((int)c & (first << i)) != 0) v[i] = 0;
            return v;
        }

        // one fixed step of the forces and velocities into the pose
        internal void integrate(float dt)
        {
            if (isKinematic) { force = torque = Vector3.zero; return; }
            Vector3 a = force / mass + (useGravity ? Physics.gravity : Vector3.zero);
            Vector3 v = (velocity + a * dt) * (1f / (1f + drag * dt));
            velocity = freeze(v, constraints, 2);
            Vector3 w = (angularVelocity + torque / mass * dt) * (1f / (1f + angularDrag * dt));
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            angularVelocity = freeze(w, constraints, 16);
            force = torque = Vector3.zero;
            transform.position += velocity * dt;
            float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity.normalized) * transform.rotation;
        }
    }

    public struct JointMotor
    {
        float m_TargetVelocity, m_Force;
        int m_FreeSpin;
        public float targetVelocity { get { return m_TargetVelocity; } set { m_TargetVelocity = value; } }
        public float force { get { return m_Force; } set { m_Force = value; } }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
    }

    public class HingeJoint : Joint
    {
        public bool useMotor { get; set; }
        public JointMotor motor { get; set; }
    }

    public class FixedJoint : Joint { }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool autoSimulation { get; set; } = true;
        public static bool queriesHitTriggers { get; } = true;

        static readonly HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> collisions = new HashSet<(Collider, Collider)>();

        // the physics step joins the loop when the stand-in is loaded
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void init()
        {
            PlayerLoop.physicsstep += () => { if (autoSimulation) Simulate(Time.fixedDeltaTime); };
            PlayerLoop.resethooks += () => { triggers.Clear(); collisions.Clear(); autoSimulation = true; gravity = new Vector3(0, -9.81f, 0); };
        }

        static Collider[] colliders()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.live).ToArray();
        }

        internal static bool cast(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Bounds b = c.bounds;
            if (!b.IntersectRay(ray, out float d)) return false;
            if (d < 0) d = 0;
            if (d > maxDistance) return false;
            hit = new RaycastHit(c, d);
            return true;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            Ray ray = new Ray(origin, direction);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers))) continue;
                if (cast(c, ray, maxDistance, out RaycastHit h)) hits.Add(h);
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask, q);
            hit = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        // one fixed step: the bodies move, then the overlaps are sent as trigger and collision messages
        public static void Simulate(float step)
        {
            foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>()) r.integrate(step);
            Collider[] cs = colliders();
            HashSet<(Collider, Collider)> nowtriggers = new HashSet<(Collider, Collider)>(), nowcollisions = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    Collider a = cs[i], b = cs[j];
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    if (a.isTrigger || b.isTrigger) nowtriggers.Add((a, b));
                    else if (a.attachedRigidbody != null || b.attachedRigidbody != null) nowcollisions.Add((a, b));
                }
            foreach (var p in nowtriggers) send(p, triggers.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter", false);
            foreach (var p in triggers.ToArray()) if (!nowtriggers.Contains(p)) send(p, "OnTriggerExit", false);
            foreach (var p in nowcollisions) send(p, collisions.Contains(p) ? "OnCollisionStay" : "OnCollisionEnter", true);
            foreach (var p in collisions.ToArray()) if (!nowcollisions.Contains(p)) send(p, "OnCollisionExit", true);
            triggers.Clear(); triggers.UnionWith(nowtriggers);
            collisions.Clear(); collisions.UnionWith(nowcollisions);
        }

        static void send((Collider a, Collider b) p, string message, bool collision)
        {
            tell(p.a, p.b, message, collision);
            tell(p.b, p.a, message, collision);
        }

        // the message goes to the collider's object and to its rigidbody's object
        static void tell(Collider self, Collider other, string message, bool collision)
        {
            if (!self || !other) return;
            object arg = other;
            if (collision)
            {
                Vector3 point = other.ClosestPoint(self.bounds.center);
                Rigidbody ra = self.attachedRigidbody, rb = other.attachedRigidbody;
                arg = new Collision
                {
                    collider = other,
                    relativeVelocity = (rb != null ? rb.velocity : Vector3.zero) - (ra != null ? ra.velocity : Vector3.zero),
                    contacts = new[] { new ContactPoint { point = point, normal = (self.bounds.center - point).normalized, thisCollider = self, otherCollider = other } }
                };
            }
            GameObject g = self.gameObject;
            foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>()) if (m.isActiveAndEnabled) PlayerLoop.message(m, message, arg, true);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != g)
                foreach (MonoBehaviour m in body.GetComponents<MonoBehaviour>()) if (m.isActiveAndEnabled) PlayerLoop.message(m, message, arg, true);
        }
    }
}
