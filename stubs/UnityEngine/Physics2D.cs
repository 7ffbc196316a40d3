// Stand-in for Unity's 2D physics (Unity engine): axis-aligned shapes scaled by their transform,
// velocity moving bodies, overlap queries, raycasts and trigger messages; no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        internal Vector2 Center => (Vector2)transform.position + Vector2.Scale(offset, transform.lossyScale);

        /// <summary>Half extents of the shape's box in world space.</summary>
        internal virtual Vector2 Extents => Vector2.zero;

        internal virtual float Radius => -1;

        internal bool Live => !destroyed && m_Enabled && gameObject.activeInHierarchy;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        /// <summary>
        /// The box ignores the transform's rotation and stays axis-aligned, unlike Unity, where a
        /// box collider turns with its object.
        /// </summary>
        internal override Vector2 Extents => Physics2D.Abs(Vector2.Scale(size, transform.lossyScale)) / 2;
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1);

        /// <summary>
        /// The capsule is treated as its full box with square ends, unlike Unity's rounded capsule.
        /// </summary>
        internal override Vector2 Extents => Physics2D.Abs(Vector2.Scale(size, transform.lossyScale)) / 2;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override float Radius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
    }

    /// <summary>
    /// Only velocity is kept and Simulate moves the body by it, with no gravity, mass or collision
    /// response, unlike Unity, where a dynamic Rigidbody2D falls under gravity by default.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static Vector2 Abs(Vector2 v)
        {
            return new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));
        }

        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Engine.Objects.Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.components.OfType<Collider2D>())
                .Where(c => c.Live)
                .ToList();
        }

        /// <summary>Distance from a point to the shape (0 inside).</summary>
        static float Distance(Collider2D collider, Vector2 point)
        {
            Vector2 center = collider.Center;
            if (collider.Radius >= 0)
            {
                return Mathf.Max(0, Vector2.Distance(center, point) - collider.Radius);
            }
            Vector2 extents = collider.Extents;
            var closest = new Vector2(Mathf.Clamp(point.x, center.x - extents.x, center.x + extents.x), Mathf.Clamp(point.y, center.y - extents.y, center.y + extents.y));
            return Vector2.Distance(closest, point);
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a.Radius >= 0)
            {
                return Distance(b, a.Center) <= a.Radius;
            }
            if (b.Radius >= 0)
            {
                return Distance(a, b.Center) <= b.Radius;
            }
            Vector2 d = Abs(a.Center - b.Center);
            Vector2 e = a.Extents + b.Extents;
            return d.x <= e.x && d.y <= e.y;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers)
        {
            return Colliders(layerMask).Where(c => Distance(c, point) <= radius).ToArray();
        }

        /// <summary>
        /// The default mask here is every layer, while Unity's default is DefaultRaycastLayers,
        /// which leaves out the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            Vector2 dir = direction.normalized;
            var hit = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (Collider2D collider in Colliders(layerMask))
            {
                float t = Enter(collider, origin, dir);
                if (t >= 0 && t <= distance && t < hit.distance)
                {
                    hit = new RaycastHit2D { collider = collider, distance = t };
                }
            }
            return hit.collider == null ? default : hit;
        }

        /// <summary>Where the ray enters the shape (0 from inside), or -1.</summary>
        static float Enter(Collider2D collider, Vector2 origin, Vector2 dir)
        {
            Vector2 c = collider.Center;
            if (collider.Radius >= 0)
            {
                Vector2 m = origin - c;
                float b = Vector2.Dot(m, dir);
                float q = m.sqrMagnitude - collider.Radius * collider.Radius;
                if (q <= 0)
                {
                    return 0;
                }
                float disc = b * b - q;
                return b > 0 || disc < 0 ? -1 : -b - Mathf.Sqrt(disc);
            }
            Vector2 e = collider.Extents;
            float tMin = 0, tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = origin[axis], d = dir[axis], lo = c[axis] - e[axis], hi = c[axis] + e[axis];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                    {
                        return -1;
                    }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            return tMin <= tMax ? tMin : -1;
        }

        /// <summary>The physics step: bodies move by their velocity, then trigger enter / exit messages.</summary>
        internal static void Simulate(float deltaTime)
        {
            foreach (Rigidbody2D body in Engine.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Rigidbody2D>()).ToList())
            {
                body.transform.position += (Vector3)(body.velocity * deltaTime);
            }
            List<Collider2D> colliders = Colliders(AllLayers).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Any overlapping pair of live colliders under different roots gets trigger
                    // messages here, whatever isTrigger says and with or without a Rigidbody2D.
                    // Unity sends OnTriggerEnter2D and OnTriggerExit2D only when one collider is a
                    // trigger and a Rigidbody2D is involved.
                    if (a.transform.root != b.transform.root && Overlap(a, b))
                    {
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                    }
                }
            }
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p)).ToList())
            {
                Send(a, "OnTriggerExit2D", b);
                Send(b, "OnTriggerExit2D", a);
            }
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p)).ToList())
            {
                Send(a, "OnTriggerEnter2D", b);
                Send(b, "OnTriggerEnter2D", a);
            }
            contacts = now;
        }

        /// <summary>Trigger messages go to every script of the collider's object, enabled or not.</summary>
        static void Send(Collider2D to, string message, Collider2D other)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in to.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Call(behaviour, message, other);
            }
        }

        internal static void Reset()
        {
            contacts.Clear();
        }
    }
}
