/*
 * Stand-in for Unity's 2D physics (not the real engine, not Box2D): plain work on the fixed step.
 * Root bodies integrate gravity, forces and drag; bodies below them ride along with their transform.
 * A root body's own circle or box collider stands on static polygon colliders (the track) instead of
 * sinking into them. Overlapping colliders get OnTriggerEnter2D / OnCollisionEnter2D when they first
 * meet, honouring the layer matrix and ignored pairs. Raycast and OverlapCircleNonAlloc answer from
 * the colliders in the scene. Layers are a fixed table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        private static readonly int[] _layers = Enumerable.Repeat(-1, 32).ToArray();
        private static readonly HashSet<(Collider2D, Collider2D)> _ignored = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore) _ignored.Add(Pair(collider1, collider2));
            else _ignored.Remove(Pair(collider1, collider2));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            _layers[layer1] = ignore ? _layers[layer1] & ~(1 << layer2) : _layers[layer1] | 1 << layer2;
            _layers[layer2] = ignore ? _layers[layer2] & ~(1 << layer1) : _layers[layer2] | 1 << layer1;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (_layers[layer1] & 1 << layer2) == 0;

        /// <summary>
        /// Only this four-argument overload exists here, whereas Unity also has overloads with a
        /// default distance and mask, and depth limits.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var l_hit = new RaycastHit2D();
            float l_best = float.PositiveInfinity;
            foreach (Collider2D c in Colliders(layerMask))
            {
                Vector2 n;
                float t = c.Nearest(origin, 0f, out _, out n) < 0f ? 0f : c.Ray(origin, d, distance, out n);
                if (t >= 0f && t <= distance && t < l_best)
                {
                    l_best = t;
                    l_hit = new RaycastHit2D { collider = c, point = origin + d * t, normal = t == 0f ? -d : n, distance = t };
                }
            }
            return l_hit;
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            int l_count = 0;
            foreach (Collider2D c in Colliders(layerMask))
            {
                if (l_count < results.Length && c.Nearest(point, radius, out _, out _) < radius) results[l_count++] = c;
            }
            return l_count;
        }

        internal static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        internal static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        internal static bool Collide(Collider2D a, Collider2D b) => (_layers[a.gameObject.layer] & 1 << b.gameObject.layer) != 0 && !_ignored.Contains(Pair(a, b));

        /// <summary>The nearest Rigidbody2D from t up its parents, or the topmost one.</summary>
        internal static Rigidbody2D Body(Transform t, bool top)
        {
            Rigidbody2D l_body = null;
            for (; t != null && (top || l_body == null); t = t._parent)
            {
                foreach (Component c in t.gameObject._components) if (c is Rigidbody2D b && !b._destroyed) l_body = b;
            }
            return l_body;
        }

        /// <summary>Enabled colliders on live objects of the mask whose body (if any) is simulated, measured.</summary>
        internal static List<Collider2D> Colliders(int mask)
        {
            var l_list = new List<Collider2D>();
            foreach (GameObject go in Host.Objects)
            {
                if ((mask & 1 << go.layer) == 0 || !go.Live) continue;
                foreach (Component c in go._components)
                {
                    if (!(c is Collider2D l_c) || !l_c._enabled || l_c._destroyed) continue;
                    l_c._body = Body(go.transform, false);
                    l_c._mover = Body(go.transform, true);
                    if (l_c._body != null && !l_c._body.simulated) continue;
                    l_c.Measure();
                    l_list.Add(l_c);
                }
            }
            return l_list;
        }

        /// <summary>Whether a (circle or box) overlaps b; q is b's outline point nearest to a's centre, n b's outward normal there.</summary>
        internal static bool Touch(Collider2D a, Collider2D b, out Vector2 q, out Vector2 n)
        {
            float s = b.Nearest(a._centre, a._reach, out q, out n);
            return s < 0f || s < a._reach && a.Contains(q);
        }
    }

    public static partial class Host
    {
        private static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        static partial void SimulatePhysics(float step)
        {
            foreach (GameObject go in Objects)
            {
                if (!go.Live) continue;
                foreach (Component c in go._components)
                {
                    // Only bodies with no Rigidbody2D above them move, and none of them rotates,
                    // whereas in Unity a child body is simulated on its own.
                    if (c is Rigidbody2D b && b.simulated && Physics2D.Body(go.transform._parent, false) == null) b.Integrate(step);
                }
            }

            List<Collider2D> l_all = Physics2D.Colliders(-1);
            var l_touching = new HashSet<(Collider2D, Collider2D)>();
            var l_met = new List<(Collider2D a, Collider2D b, Vector2 q, Vector2 n, Vector2 dv)>();
            l_all.Sort((a, b) => a._min.x.CompareTo(b._min.x));
            for (int i = 0; i < l_all.Count; i++)
            {
                for (int j = i + 1; j < l_all.Count && l_all[j]._min.x <= l_all[i]._max.x; j++)
                {
                    Collider2D a = l_all[i], b = l_all[j];
                    if (a._max.x < b._min.x || a._min.x > b._max.x || a._max.y < b._min.y || a._min.y > b._max.y || a._body == b._body || !Physics2D.Collide(a, b)) continue;
                    if (a is PolygonCollider2D || a is BoxCollider2D && b is CircleCollider2D) (a, b) = (b, a);
                    if (a is PolygonCollider2D || !Physics2D.Touch(a, b, out Vector2 q, out Vector2 n)) continue;
                    var l_pair = Physics2D.Pair(a, b);
                    l_touching.Add(l_pair);
                    if (!_touching.Contains(l_pair)) l_met.Add((a, b, q, n, b.Velocity - a.Velocity));
                }
            }

            // Only a body's own non-trigger collider is pushed, and only out of static polygon
            // colliders, whereas Unity resolves every non-trigger pair, including body against
            // body.
            foreach (Collider2D c in l_all)
            {
                if (c.isTrigger || c is PolygonCollider2D || c._body == null || c._body != c._mover || c._body.gameObject != c.gameObject) continue;
                foreach (Collider2D p in l_all)
                {
                    if (p is PolygonCollider2D && p._body == null && !p.isTrigger && Physics2D.Collide(c, p))
                    {
                        for (int k = 0; k < 3 && Push(c, p); k++) { }
                    }
                }
            }

            _touching = l_touching;
            // Only first-contact Enter messages are sent here, whereas Unity also sends
            // OnCollisionStay2D, OnCollisionExit2D, OnTriggerStay2D and OnTriggerExit2D.
            foreach (var m in l_met)
            {
                if (m.a.isTrigger || m.b.isTrigger)
                {
                    Tell(m.a, "OnTriggerEnter2D", m.b);
                    Tell(m.b, "OnTriggerEnter2D", m.a);
                    continue;
                }
                float l_inverseMass = (m.a._body != null ? 1f / m.a._body.mass : 0f) + (m.b._body != null ? 1f / m.b._body.mass : 0f);
                // The impulse is only reported: neither body's velocity changes, as it would in
                // Unity.
                float l_impulse = Mathf.Max(0f, Vector2.Dot(m.dv, m.n)) / l_inverseMass;
                Tell(m.a, "OnCollisionEnter2D", new Collision2D(m.a, m.b, m.q, m.n, m.dv, l_impulse));
                Tell(m.b, "OnCollisionEnter2D", new Collision2D(m.b, m.a, m.q, -m.n, -m.dv, l_impulse));
            }
        }

        // Moves the collider's body out of the polygon along its outward normal and removes the velocity into it.
        private static bool Push(Collider2D c, Collider2D polygon)
        {
            if (!Physics2D.Touch(c, polygon, out Vector2 q, out Vector2 n)) return false;
            Rigidbody2D b = c._body;
            b.position += q + n * c.Extent(n) - c._centre;
            b.velocity -= n * Mathf.Min(0f, Vector2.Dot(b.velocity, n));
            c.Measure();
            return true;
        }

        private static void Tell(Collider2D c, string message, object arg)
        {
            SendMessage(c.gameObject, message, arg);
            if (c._body != null && c._body.gameObject != c.gameObject) SendMessage(c._body.gameObject, message, arg);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table rather than from the project's layer settings as
        /// in Unity, and a layer past its end has no name.
        /// </summary>
        private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Softbody", "Danger", "Obstacle", "ObstacleEffect", "Surface", "Plateform", "Blob", "Finish" };
        private int _mask;

        public int value { get => _mask; set => _mask = value; }
        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { _mask = intVal };

        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < Names.Length ? Names[layer] : "";
    }
}
