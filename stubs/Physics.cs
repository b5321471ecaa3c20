// Stand-in for the game engine's physics, written for this project from the scripts' calls:
// box colliders and character controllers with a shape in world space, trigger messages each
// fixed step, and ray, line and sphere casts against those shapes. Nothing is simulated beyond that.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Trigger pairs here need no Rigidbody, unlike Unity, where a trigger message needs a
    /// Rigidbody or CharacterController on at least one side of the pair.
    /// </summary>
    public class Collider : Component
    {
        bool isEnabled = true;
        public bool isTrigger;
        public bool enabled { get => isEnabled; set => isEnabled = value; }
        internal bool Live => isEnabled && !destroyed && gameObject.activeInHierarchy;
        internal virtual (Vector3 min, Vector3 max) Bounds() => (transform.position, transform.position);
        internal bool Overlaps(Collider o)
        {
            var (a0, a1) = Bounds();
            var (b0, b1) = o.Bounds();
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Box bounds here are axis-aligned from the scaled size, so the box ignores rotation,
        /// unlike Unity, whose box collider turns with its transform.
        /// </summary>
        internal override (Vector3, Vector3) Bounds()
        {
            Vector3 c = transform.TransformPoint(center), s = Vector3.Scale(transform.lossyScale, size) / 2f;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            return (c - s, c + s);
        }
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center = Vector3.zero;
        /// <summary>
        /// Move only shifts the position, with no collision and no return value, unlike Unity,
        /// whose Move slides along colliders and returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion) { transform.position = transform.position + motion; }
        internal override (Vector3, Vector3) Bounds()
        {
            Vector3 c = transform.TransformPoint(center), e = new Vector3(radius, height / 2f, radius);
            return (c - e, c + e);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool freezeRotation;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>
        /// Every name gives -1 in this stub, unlike Unity, which gives the index of a defined
        /// layer.
        /// </summary>
        public static int NameToLayer(string layerName) => -1;
    }

    public static class Physics
    {
        const int DefaultMask = ~0;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> All() => Object.FindObjectsOfType<Collider>().Where(c => c.Live);

        /// <summary>Sends trigger messages for the pairs that begin, go on and stop overlapping.</summary>
        internal static void Step()
        {
            var colliders = All().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b)) now.Add((a, b));
                }
            foreach (var p in now)
                Send(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var p in touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList())
                Send(p, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send((Collider a, Collider b) p, string message)
        {
            foreach (var m in p.a.GetComponents<MonoBehaviour>()) if (p.b.Live) Engine.Call(m, message, p.b);
            foreach (var m in p.b.GetComponents<MonoBehaviour>()) if (p.a.Live) Engine.Call(m, message, p.a);
        }

        static bool Cast(Vector3 origin, Vector3 direction, float grow, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            Vector3 d = direction.normalized;
            float best = float.MaxValue;
            foreach (var c in All().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                var (min, max) = c.Bounds();
                Vector3 g = Vector3.one * grow;
                if (Slab(origin, d, min - g, max + g, out float t) && t > 0f && t <= maxDistance && t < best)
                {
                    best = t;
                    hit = new RaycastHit { collider = c, distance = t };
                }
            }
            return best < float.MaxValue;
        }

        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t)
        {
            float near = 0f, far = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) { t = 0; return false; }
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            t = near;
            return near <= far;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Cast(origin, direction, 0f, out hitInfo, maxDistance, DefaultMask);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) =>
            Cast(start, end - start, 0f, out hitInfo, Vector3.Distance(start, end), DefaultMask);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask);
    }
}
