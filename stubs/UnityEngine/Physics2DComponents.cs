/*
 * Stand-in for Unity's 2D physics components (not the real engine, not Box2D): bodies, colliders with
 * the plain world geometry the stand-in's physics step and queries use, joints and materials that
 * keep their settings, and the collision data handed to OnCollisionEnter2D.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode2D { Discrete, Continuous }
    public enum ForceMode2D { Force, Impulse }

    /// <summary>
    /// Nothing in this stub's physics reads friction or bounciness, so materials change no motion
    /// as they would in Unity.
    /// </summary>
    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float drag;
        public float mass = 1f;
        public bool simulated = true;
        /// <summary>
        /// Interpolation and collision detection mode are stored but never read, so bodies move in
        /// plain discrete steps.
        /// </summary>
        public RigidbodyInterpolation2D interpolation;
        public CollisionDetectionMode2D collisionDetectionMode;
        public PhysicsMaterial2D sharedMaterial;
        [NonSerialized] private Vector2 _force;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else _force += force;
        }

        /// <summary>
        /// Both MovePosition and MoveRotation teleport at once, whereas Unity moves the body there
        /// during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) => this.position = position;
        public void MoveRotation(float angle) => rotation = angle;

        internal void Integrate(float step)
        {
            velocity += (Physics2D.gravity * gravityScale + _force / mass) * step;
            _force = Vector2.zero;
            velocity *= 1f / (1f + drag * step);
            position += velocity * step;
        }
    }

    public class SpringJoint2D : Behaviour
    {
        /// <summary>
        /// Nothing reads these settings, so the joint pulls no body as Unity's spring does.
        /// </summary>
        public Rigidbody2D connectedBody;
        public Vector2 connectedAnchor;
        public float distance;
        public float dampingRatio;
        public float frequency;
    }

    /// <summary>A collider's world shape, measured from its transform: centre, bounds and reach (bounding radius).</summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        [NonSerialized] internal Rigidbody2D _body, _mover;
        [NonSerialized] internal Vector2 _centre, _min, _max;
        [NonSerialized] internal float _reach;

        public Rigidbody2D attachedRigidbody => Physics2D.Body(transform, false);

        internal Vector2 Velocity => _mover != null ? _mover.velocity : Vector2.zero;

        internal void Bound(Vector2 centre, Vector2 half)
        {
            _centre = centre;
            _min = centre - half;
            _max = centre + half;
        }

        internal abstract void Measure();
        /// <summary>The outline point nearest to p (only looked for within reach when p is outside) and the outward normal there; returns the signed distance (negative inside, infinity if nothing is within reach).</summary>
        internal abstract float Nearest(Vector2 p, float reach, out Vector2 q, out Vector2 n);
        /// <summary>Distance along the unit direction d from outside to the outline, infinity or NaN on a miss.</summary>
        internal abstract float Ray(Vector2 o, Vector2 d, float max, out Vector2 n);
        internal virtual bool Contains(Vector2 q) => false;
        internal virtual float Extent(Vector2 n) => 0f;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override void Measure()
        {
            Vector3 s = transform.lossyScale;
            _reach = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            // The circle is centred on the transform, since Unity's offset property does not exist
            // here.
            Bound(transform.position, new Vector2(_reach, _reach));
        }

        internal override bool Contains(Vector2 q) => (q - _centre).sqrMagnitude < _reach * _reach;
        internal override float Extent(Vector2 n) => _reach;

        internal override float Nearest(Vector2 p, float reach, out Vector2 q, out Vector2 n)
        {
            Vector2 d = p - _centre;
            float m = d.magnitude;
            n = m > 1E-06f ? d / m : Vector2.up;
            q = _centre + n * _reach;
            return m - _reach;
        }

        internal override float Ray(Vector2 o, Vector2 d, float max, out Vector2 n)
        {
            Vector2 m = o - _centre;
            float b = Vector2.Dot(m, d);
            float t = -b - Mathf.Sqrt(b * b - m.sqrMagnitude + _reach * _reach);
            n = (m + d * t) / _reach;
            return t;
        }
    }

    /// <summary>Axis aligned after its transform: rotation is ignored.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        [NonSerialized] private Vector2 _half;

        internal override void Measure()
        {
            Vector3 s = transform.lossyScale;
            _half = new Vector2(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y)) / 2f;
            _reach = _half.magnitude;
            Bound(transform.position, _half);
        }

        internal override bool Contains(Vector2 q) => Mathf.Abs(q.x - _centre.x) < _half.x && Mathf.Abs(q.y - _centre.y) < _half.y;
        internal override float Extent(Vector2 n) => _half.x * Mathf.Abs(n.x) + _half.y * Mathf.Abs(n.y);

        internal override float Nearest(Vector2 p, float reach, out Vector2 q, out Vector2 n)
        {
            Vector2 d = p - _centre;
            float px = _half.x - Mathf.Abs(d.x), py = _half.y - Mathf.Abs(d.y);
            q = new Vector2(Mathf.Clamp(p.x, _min.x, _max.x), Mathf.Clamp(p.y, _min.y, _max.y));
            float m = (p - q).magnitude;
            if (m > 1E-06f)
            {
                n = (p - q) / m;
                return m;
            }
            n = px < py ? new Vector2(Mathf.Sign(d.x), 0f) : new Vector2(0f, Mathf.Sign(d.y));
            q = px < py ? new Vector2(_centre.x + n.x * _half.x, p.y) : new Vector2(p.x, _centre.y + n.y * _half.y);
            return -Mathf.Min(px, py);
        }

        internal override float Ray(Vector2 o, Vector2 d, float max, out Vector2 n)
        {
            float tx = Enter(o.x, d.x, _min.x, _max.x, out float l_exitX), ty = Enter(o.y, d.y, _min.y, _max.y, out float l_exitY);
            n = tx > ty ? new Vector2(-Mathf.Sign(d.x), 0f) : new Vector2(0f, -Mathf.Sign(d.y));
            return Mathf.Max(tx, ty) <= Mathf.Min(l_exitX, l_exitY) ? Mathf.Max(tx, ty) : float.NaN;
        }

        // Entry and exit times of a ray through the slab [min, max] of one axis.
        private static float Enter(float o, float d, float min, float max, out float exit)
        {
            if (d == 0f)
            {
                bool l_in = o >= min && o <= max;
                exit = l_in ? float.PositiveInfinity : float.NegativeInfinity;
                return l_in ? float.NegativeInfinity : float.PositiveInfinity;
            }
            float a = (min - o) / d, b = (max - o) / d;
            exit = Mathf.Max(a, b);
            return Mathf.Min(a, b);
        }
    }

    /// <summary>One closed path of points local to its transform; the world points, and the edges sorted into
    /// buckets along x, are cached while the transform stays put.</summary>
    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] _points = new Vector2[0];
        [NonSerialized] private Vector2[] _world, _source;
        [NonSerialized] private List<int>[] _buckets;
        [NonSerialized] private float _bucketWidth;
        [NonSerialized] private Vector3 _position, _axisX, _axisY;
        [NonSerialized] private float _winding;

        public Vector2[] points { get => (Vector2[])_points.Clone(); set => _points = (Vector2[])value.Clone(); }

        internal override void Measure()
        {
            Transform t = transform;
            Vector3 l_pos = t.position, l_x = t.TransformPoint(Vector3.right) - l_pos, l_y = t.TransformPoint(Vector3.up) - l_pos;
            if (_source == _points && l_pos == _position && l_x == _axisX && l_y == _axisY) return;
            (_source, _position, _axisX, _axisY) = (_points, l_pos, l_x, l_y);
            _world = new Vector2[_points.Length];
            Vector2 l_min = Vector2.one * float.MaxValue, l_max = -l_min;
            float l_area = 0f;
            for (int i = 0; i < _points.Length; i++)
            {
                Vector2 w = _world[i] = l_pos + l_x * _points[i].x + l_y * _points[i].y;
                l_min = new Vector2(Mathf.Min(l_min.x, w.x), Mathf.Min(l_min.y, w.y));
                l_max = new Vector2(Mathf.Max(l_max.x, w.x), Mathf.Max(l_max.y, w.y));
                if (i > 0) l_area += Physics2D.Cross(_world[i - 1], w);
            }
            if (_world.Length > 0) l_area += Physics2D.Cross(_world[_world.Length - 1], _world[0]);
            _winding = l_area >= 0f ? 1f : -1f;
            _reach = (l_max - l_min).magnitude / 2f;
            Bound((l_min + l_max) / 2f, (l_max - l_min) / 2f);
            int l_count = Math.Max(1, _world.Length);
            _buckets = Enumerable.Range(0, l_count).Select(_ => new List<int>()).ToArray();
            _bucketWidth = Mathf.Max(1E-03f, (l_max.x - l_min.x) / l_count);
            for (int i = 0; i < _world.Length; i++)
            {
                Vector2 a = _world[i], b = _world[(i + 1) % _world.Length];
                for (int k = Bucket(Mathf.Min(a.x, b.x)); k <= Bucket(Mathf.Max(a.x, b.x)); k++) _buckets[k].Add(i);
            }
        }

        private int Bucket(float x) => (int)Mathf.Clamp((x - _min.x) / _bucketWidth, 0f, _buckets.Length - 1);

        // The edges whose x-span may meet [x0, x1]; an edge may come more than once.
        private IEnumerable<int> Edges(float x0, float x1)
        {
            for (int k = Bucket(x0); k <= Bucket(x1); k++) foreach (int i in _buckets[k]) yield return i;
        }

        private Vector2 Outward(int i)
        {
            Vector2 e = _world[(i + 1) % _world.Length] - _world[i];
            return new Vector2(e.y, -e.x).normalized * _winding;
        }

        internal override float Nearest(Vector2 p, float reach, out Vector2 q, out Vector2 n)
        {
            bool l_inside = false;
            foreach (int i in Edges(p.x, p.x))
            {
                Vector2 a = _world[i], b = _world[(i + 1) % _world.Length];
                if ((a.x > p.x) != (b.x > p.x) && p.y < a.y + (p.x - a.x) * (b.y - a.y) / (b.x - a.x)) l_inside = !l_inside;
            }
            float l_best = l_inside ? float.PositiveInfinity : reach * reach;
            int l_edge = -1;
            q = p;
            foreach (int i in l_inside ? Enumerable.Range(0, _world.Length) : Edges(p.x - reach, p.x + reach))
            {
                Vector2 a = _world[i], b = _world[(i + 1) % _world.Length];
                if (!l_inside && (Mathf.Min(a.x, b.x) - reach > p.x || Mathf.Max(a.x, b.x) + reach < p.x || Mathf.Min(a.y, b.y) - reach > p.y || Mathf.Max(a.y, b.y) + reach < p.y)) continue;
                Vector2 e = b - a, c = a + e * Mathf.Clamp01(Vector2.Dot(p - a, e) / e.sqrMagnitude);
                float l_dist = (p - c).sqrMagnitude;
                if (l_dist <= l_best)
                {
                    l_best = l_dist;
                    l_edge = i;
                    q = c;
                }
            }
            n = Vector2.up;
            if (l_edge < 0) return float.PositiveInfinity;
            float s = Mathf.Sqrt(l_best);
            n = s > 1E-06f ? (l_inside ? q - p : p - q) / s : Outward(l_edge);
            return l_inside ? -s : s;
        }

        internal override float Ray(Vector2 o, Vector2 d, float max, out Vector2 n)
        {
            Vector2 l_end = o + d * max;
            float l_best = float.PositiveInfinity;
            n = Vector2.zero;
            foreach (int i in Edges(Mathf.Min(o.x, l_end.x), Mathf.Max(o.x, l_end.x)))
            {
                Vector2 a = _world[i], b = _world[(i + 1) % _world.Length];
                if (Mathf.Max(a.x, b.x) < Mathf.Min(o.x, l_end.x) || Mathf.Min(a.x, b.x) > Mathf.Max(o.x, l_end.x) || Mathf.Max(a.y, b.y) < Mathf.Min(o.y, l_end.y) || Mathf.Min(a.y, b.y) > Mathf.Max(o.y, l_end.y)) continue;
                Vector2 e = b - a, ao = a - o;
                float l_den = Physics2D.Cross(d, e);
                if (l_den == 0f) continue;
                float t = Physics2D.Cross(ao, e) / l_den, u = Physics2D.Cross(ao, d) / l_den;
                if (t >= 0f && u >= 0f && u <= 1f && t < l_best)
                {
                    l_best = t;
                    n = Outward(i);
                }
            }
            return l_best;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float normalImpulse { get; internal set; }
    }

    /// <summary>One side's view of a first contact: collider is the other side, the normal points from it to this side.</summary>
    public class Collision2D
    {
        private readonly ContactPoint2D _contact;

        internal Collision2D(Collider2D own, Collider2D other, Vector2 point, Vector2 normal, Vector2 relative, float impulse)
        {
            otherCollider = own;
            collider = other;
            relativeVelocity = relative;
            _contact = new ContactPoint2D { point = point, normal = normal, normalImpulse = impulse };
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody => collider._body;
        public GameObject gameObject => collider.gameObject;
        public Vector2 relativeVelocity { get; }

        /// <summary>
        /// Gives at most one contact, whereas Unity can report several contact points for one
        /// collision.
        /// </summary>
        public int GetContacts(ContactPoint2D[] contacts)
        {
            if (contacts.Length == 0) return 0;
            contacts[0] = _contact;
            return 1;
        }
    }
}
