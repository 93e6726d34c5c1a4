// Stand-in for Unity's 3D physics queries, headless: colliders (Box, Sphere) keep their shape and give their
// world bounds; Physics.Raycast/RaycastAll test rays against the enabled colliders of active objects with
// real ray-box and ray-sphere maths (no simulation: nothing moves or collides by itself). Each frame, before
// Update, a trigger collider overlapping another collider sends OnTriggerEnter/OnTriggerStay/OnTriggerExit to
// the behaviours of both objects, as Unity's physics step does; bodies are not simulated, so every collider takes
// part as a kinematic body would (Unity would also want a Rigidbody on one of the two). LayerMask names
// layers from a plain table: Unity's built-in layers, then each other name takes the next free user layer
// (8..31) the first time it is asked for, as a project's layer settings would list them. Plane and
// as called.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{


    /// <summary>
    /// Ray queries gather colliders through Object.FindObjectsOfType and keep those that pass the
    /// enabled, layer-mask and trigger checks. Each one's Intersect override then tests the ray in
    /// world space for spheres, or in the collider's local space for boxes. TriggerStep keeps the
    /// set of trigger pairs that touched on the last frame and compares it with this frame's set to
    /// choose between the enter, stay and exit messages.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";
        }

        /// <summary>The layer of that name; a name not yet in the table takes the next free user layer (-1 once all are used).</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = Array.IndexOf(s_Names, layerName);
            if (i >= 0) return i;
            for (int l = 8; l < 32; l++)
            {
                if (s_Names[l] == null)
                {
                    s_Names[l] = layerName;
                    return l;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Collider m_This;
        internal Collider m_Other;
        internal float m_Separation;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider thisCollider { get { return m_This; } }
        public Collider otherCollider { get { return m_Other; } }
        public float separation { get { return m_Separation; } }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];
        internal Vector3 m_RelativeVelocity;
        internal Vector3 m_Impulse;

        public Collider collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Collider == null ? null : m_Collider.gameObject; } }
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
        public int contactCount { get { return m_Contacts.Length; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public Vector3 impulse { get { return m_Impulse; } }
        public ContactPoint GetContact(int index) { return m_Contacts[index]; }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        public float contactOffset = 0.01f;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The world-space axis-aligned bounds.</summary>
        public Bounds bounds { get { return WorldBounds; } }

        internal virtual Bounds WorldBounds { get { return WorldBox(Vector3.zero, Vector3.zero); } }

        protected Bounds WorldBox(Vector3 center, Vector3 size)
        {
            var m = transform.localToWorldMatrix;
            var half = size * 0.5f;
            Bounds b = new Bounds(m.MultiplyPoint3x4(center - half), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z)));
            }
            return b;
        }

        internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Intersect(ray, maxDistance, out hitInfo);
        }

        /// <summary>
        /// Both methods return the closest point on the world axis-aligned bounds, so for a sphere
        /// or a rotated box the point can lie off the collider's surface. Unity's ClosestPoint
        /// follows the collider's real shape.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds { get { return WorldBox(center, size); } }

        /// <summary>Ray against the oriented box: the ray is taken into the collider's local space (slab test).</summary>
        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var toLocal = transform.worldToLocalMatrix;
            var o = toLocal.MultiplyPoint3x4(ray.origin) - center;
            var d = toLocal.MultiplyVector(ray.direction);
            var half = size * 0.5f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -half[i] || o[i] > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            // When the ray starts inside the box, tMin is negative, so the exit face at tMax is
            // reported as the hit. Unity's raycasts do not detect a collider that the ray starts
            // inside.
            float tLocal = tMin >= 0f ? tMin : tMax;
            if (tLocal < 0f) return false;
            var localPoint = o + d * tLocal + center;
            var world = transform.localToWorldMatrix.MultiplyPoint3x4(localPoint);
            float dist = Vector3.Distance(ray.origin, world);
            if (dist > maxDistance) return false;
            var n = Vector3.zero;
            if (axis >= 0 && tMin >= 0f) n[axis] = sign;
            hit = new RaycastHit { m_Collider = this, point = world, distance = dist, normal = axis >= 0 ? transform.TransformDirection(n).normalized : -ray.direction };
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Bounds WorldBounds
        {
            get
            {
                float r = WorldRadius;
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }

        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var c = transform.TransformPoint(center);
            float r = WorldRadius;
            var oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float cc = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float sq = Mathf.Sqrt(disc);
            float t = -b - sq;
            // A ray starting inside the sphere takes the far root, -b + sq, and so reports a hit
            // here, where Unity would report none.
            if (t < 0f) t = -b + sq;
            if (t < 0f || t > maxDistance) return false;
            var p = ray.GetPoint(t);
            hit = new RaycastHit { m_Collider = this, point = p, distance = t, normal = (p - c).normalized };
            return true;
        }
    }

    public struct Plane
    {
        Vector3 m_Normal;
        float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            m_Normal = inNormal.normalized;
            m_Distance = d;
        }

        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Cross(b - a, c - a).normalized;
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(m_Normal, point) + m_Distance; }
        public bool GetSide(Vector3 point) { return GetDistanceToPoint(point) > 0f; }
        public bool SameSide(Vector3 a, Vector3 b) { return GetSide(a) == GetSide(b); }
        public Vector3 ClosestPointOnPlane(Vector3 point) { return point - m_Normal * GetDistanceToPoint(point); }

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;
        static readonly HashSet<int> s_IgnoredPairs = new HashSet<int>();

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore) s_IgnoredPairs.Add(key); else s_IgnoredPairs.Remove(key);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return s_IgnoredPairs.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
        }

        /// <summary>Every hit of the ray on the enabled colliders of active objects in the mask, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            bool triggers = queriesHitTriggers;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0 || (c.isTrigger && !triggers)) continue;
                RaycastHit h;
                if (c.Intersect(ray, maxDistance, out h)) hits.Add(h);
            }
            // Results are sorted nearest first here, while Unity leaves the order of RaycastAll
            // results undefined. Code that relies on this order may therefore behave differently
            // under Unity.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit h;
            return Raycast(ray, out h, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit h;
            return Raycast(new Ray(origin, direction), out h, maxDistance, layerMask);
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            int n = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, n);
            return n;
        }

        /// <summary>The colliders whose world bounds reach within radius of the position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            // Overlap is judged on world axis-aligned bounds, and trigger colliders are included
            // whatever queriesHitTriggers says. Unity tests the colliders' real shapes and by
            // default follows queriesHitTriggers.
            return Object.FindObjectsOfType<Collider>()
                .Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                .ToArray();
        }
    }

    /// <summary>The trigger part of Unity's physics step (the frame driver runs it before Update).</summary>
    internal static class TriggerStep
    {
        static readonly HashSet<KeyValuePair<Collider, Collider>> s_Touching = new HashSet<KeyValuePair<Collider, Collider>>();

        internal static void Reset() { s_Touching.Clear(); }

        static bool Live(Collider c)
        {
            return c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
        }

        static bool Overlap(Collider a, Collider b)
        {
            var sa = a as SphereCollider;
            var sb = b as SphereCollider;
            if (sa != null && sb != null)
            {
                float ra = sa.bounds.extents.x, rb = sb.bounds.extents.x;
                return (sa.bounds.center - sb.bounds.center).sqrMagnitude < (ra + rb) * (ra + rb);
            }
            if (sa != null || sb != null)
            {
                var sphere = sa ?? sb;
                var other = sa != null ? b : a;
                var c = sphere.bounds.center;
                float r = sphere.bounds.extents.x;
                return (other.bounds.ClosestPoint(c) - c).sqrMagnitude < r * r;
            }
            var ba = a.bounds;
            var bb = b.bounds;
            // Boxes meet when their world axis-aligned bounds overlap. Rotated boxes can therefore
            // count as touching where Unity, which tests their oriented shapes, would not.
            return ba.min.x < bb.max.x && ba.max.x > bb.min.x && ba.min.y < bb.max.y && ba.max.y > bb.min.y && ba.min.z < bb.max.z && ba.max.z > bb.min.z;
        }

        static void Send(Collider to, string message, Collider other)
        {
            if (to == null || to.gameObject == null) return;
            foreach (var mb in to.gameObject.GetComponents<MonoBehaviour>())
            {
                // Disabled behaviours are skipped here, while Unity also sends trigger messages to
                // disabled MonoBehaviours.
                if (!mb.m_Destroyed && mb.enabled) Messages.Send(mb, message, other);
            }
        }

        internal static void Run()
        {
            var colliders = new List<Collider>();
            foreach (var go in GameObject.s_All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components)
                {
                    var col = c as Collider;
                    if (col != null && !col.m_Destroyed && col.enabled) colliders.Add(col);
                }
            }
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            if (colliders.Any(c => c.isTrigger))
            {
                foreach (var t in colliders.Where(c => c.isTrigger))
                {
                    foreach (var c in colliders)
                    {
                        if (c == t || c.gameObject == t.gameObject || (c.isTrigger && c.GetInstanceID() < t.GetInstanceID())) continue;
                        if (Physics.GetIgnoreLayerCollision(t.gameObject.layer, c.gameObject.layer) || !Overlap(t, c)) continue;
                        now.Add(new KeyValuePair<Collider, Collider>(t, c));
                    }
                }
            }
            foreach (var pair in s_Touching.ToArray())
            {
                if (now.Contains(pair)) continue;
                s_Touching.Remove(pair);
                if (Live(pair.Key)) Send(pair.Key, "OnTriggerExit", pair.Value);
                if (Live(pair.Value)) Send(pair.Value, "OnTriggerExit", pair.Key);
            }
            foreach (var pair in now)
            {
                string message = s_Touching.Add(pair) ? "OnTriggerEnter" : "OnTriggerStay";
                if (!Live(pair.Key) || !Live(pair.Value)) continue;
                Send(pair.Key, message, pair.Value);
                Send(pair.Value, message, pair.Key);
            }
        }
    }
}
