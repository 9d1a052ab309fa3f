// Stand-in for Unity's 2D physics: bodies move by velocity, Force-mode AddForce and linear damping (no gravity),
// circle and box colliders raise OnTriggerEnter2D / OnCollisionEnter2D when they begin to touch, and the
// Raycast / overlap queries. No collision response. PolygonCollider2D gives bounds and OverlapPoint only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public bool simulated = true;
        public float mass = 1f;
        public float linearDamping;
        internal Vector2 force;

        public Vector2 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector2 f) => force += f;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal Vector2 Center => transform.TransformPoint(offset);
        internal abstract Vector2 Closest(Vector2 p);
        internal abstract float Extent { get; }

        public Vector2 ClosestPoint(Vector2 position) => Closest(position);

        internal bool Overlaps(Collider2D other)
        {
            if (this is CircleCollider2D) return Vector2.Distance(other.Closest(Center), Center) < Extent;
            if (other is CircleCollider2D) return other.Overlaps(this);
            var a = (BoxCollider2D)this; var b = (BoxCollider2D)other;
            Vector2 d = a.Center - b.Center, ha = a.Half, hb = b.Half;
            return Math.Abs(d.x) < ha.x + hb.x && Math.Abs(d.y) < ha.y + hb.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Extent
        {
            get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }

        internal override Vector2 Closest(Vector2 p)
        {
            Vector2 d = p - Center;
            return d.magnitude <= Extent ? p : Center + d.normalized * Extent;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// Half is built only from size and lossyScale, so boxes stay axis-aligned when their
        /// transform rotates, unlike Unity, where a BoxCollider2D turns with its transform.
        /// </summary>
        internal Vector2 Half { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); } }
        internal override float Extent => 0;

        internal override Vector2 Closest(Vector2 p)
        {
            Vector2 c = Center, h = Half;
            return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override float Extent => 0;
        /// <summary>
        /// ClosestPoint on a polygon gives back the queried point unchanged wherever it lies,
        /// unlike Unity, which gives a point on the collider when the query lies outside it.
        /// </summary>
        internal override Vector2 Closest(Vector2 p) => p;

        /// <summary>
        /// World transforms the raw points without adding offset, so bounds and OverlapPoint ignore
        /// it, unlike Unity, where offset shifts the polygon.
        /// </summary>
        Vector2[] World => points.Select(p => (Vector2)transform.TransformPoint(p)).ToArray();

        public Bounds bounds
        {
            get
            {
                var w = World;
                return new Bounds(new Vector3(w.Min(p => p.x), w.Min(p => p.y)), new Vector3(w.Max(p => p.x), w.Max(p => p.y)));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            var w = World;
            bool inside = false;
            for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
                if ((w[i].y > point.y) != (w[j].y > point.y) &&
                    point.x < (w[j].x - w[i].x) * (point.y - w[i].y) / (w[j].y - w[i].y) + w[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.attachedRigidbody != null ? collider.attachedRigidbody.gameObject : collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        public const int AllLayers = ~0;
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
            => ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        internal static void Reset()
        {
            Array.Clear(ignored);
            touching.Clear();
        }

        static List<Collider2D> Colliders() => Host.objects
            .Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider2D>())
            .Where(c => !c.destroyed && c.enabled && c is not PolygonCollider2D && (c.attachedRigidbody == null || c.attachedRigidbody.simulated))
            .ToList();

        internal static void Step(float dt)
        {
            foreach (var body in Host.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).ToList())
            {
                if (body == null || !body.simulated) continue;
                body.linearVelocity += body.force / body.mass * dt;
                body.force = Vector2.zero;
                body.linearVelocity *= 1f / (1f + dt * body.linearDamping);
                body.position += body.linearVelocity * dt;
            }

            var all = Colliders();
            var bodies = all.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var began = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || ra == rb || ignored[a.gameObject.layer, b.gameObject.layer] || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) began.Add((a, b));
                }
            touching = now;

            foreach (var (a, b) in began)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Raise(a, "OnTriggerEnter2D", b);
                    Raise(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Raise(a, "OnCollisionEnter2D", new Collision2D { collider = b });
                    Raise(b, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            }
        }

        static void Raise(Collider2D c, string message, object arg)
        {
            if (c.destroyed) return;
            var body = c.attachedRigidbody;
            Host.SendToObject(c.gameObject, message, arg);
            if (body != null && body.gameObject != c.gameObject) Host.SendToObject(body.gameObject, message, arg);
        }

        static bool OnMask(Collider2D c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

        /// <summary>
        /// Raycast, OverlapCircle and OverlapCircleAll default to every layer here, unlike Unity,
        /// whose default mask, Physics2D.DefaultRaycastLayers, leaves out the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = AllLayers)
        {
            var dir = direction.normalized;
            var best = new RaycastHit2D { distance = float.MaxValue };
            foreach (var c in Colliders().Where(c => OnMask(c, layerMask)))
            {
                float t = Entry(c, origin, dir);
                if (t <= distance && t < best.distance) best = new RaycastHit2D { collider = c, distance = t, point = origin + dir * t };
            }
            return best.collider != null ? best : default;
        }

        // Distance along the ray to where it enters the collider; 0 when the origin is inside.
        static float Entry(Collider2D c, Vector2 o, Vector2 d)
        {
            if (c is CircleCollider2D)
            {
                Vector2 m = o - c.Center;
                float r = c.Extent, b = m.x * d.x + m.y * d.y, q = m.sqrMagnitude - r * r;
                if (q <= 0) return 0;
                float disc = b * b - q;
                return b > 0 || disc < 0 ? float.MaxValue : -b - MathF.Sqrt(disc);
            }
            var box = (BoxCollider2D)c;
            Vector2 lo = box.Center - box.Half, hi = box.Center + box.Half;
            float tmin = 0, tmax = float.MaxValue;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float l = axis == 0 ? lo.x : lo.y, h = axis == 0 ? hi.x : hi.y;
                if (Math.Abs(da) < 1e-8f) { if (oa < l || oa > h) return float.MaxValue; continue; }
                float t1 = (l - oa) / da, t2 = (h - oa) / da;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            return tmin <= tmax ? tmin : float.MaxValue;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = AllLayers)
            => OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers)
            => Colliders().Where(c => OnMask(c, layerMask) && Vector2.Distance(c.Closest(point), point) <= radius).ToArray();
    }
}
