// Stand-in for the Unity engine (UnityEngine): 2D physics over axis-aligned box colliders
// (rotation is ignored), queries with layer masks, trigger enter/exit messages, and solid walls
// that push bodies out. Bodies do not push each other: nothing in the code reads a collision.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal virtual (Vector2 min, Vector2 max) Box()
        {
            Vector2 p = transform.position;
            return (p, p);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;

        internal override (Vector2 min, Vector2 max) Box()
        {
            Vector3 scale = transform.lossyScale;
            Vector2 centre = transform.TransformPoint(offset);
            var half = new Vector2(Math.Abs(size.x * scale.x) * 0.5f, Math.Abs(size.y * scale.y) * 0.5f);
            return (centre - half, centre + half);
        }
    }

    public class Rigidbody2D : Component
    {
        /// <summary>Degrees about z; turns the transform at once.</summary>
        public float rotation
        {
            get { return transform.rotation.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Clear()
        {
            touching.Clear();
        }

        private static List<Collider2D> Colliders(int layerMask)
        {
            return Engine.SceneObjects().Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.components).OfType<Collider2D>().Where(c => c.enabled).ToList();
        }

        private static bool Contains((Vector2 min, Vector2 max) box, Vector2 p)
        {
            return p.x >= box.min.x && p.x <= box.max.x && p.y >= box.min.y && p.y <= box.max.y;
        }

        /// <summary>Distance along a unit direction to where the ray enters the box; 0 from inside.</summary>
        private static float Enter((Vector2 min, Vector2 max) box, Vector2 origin, Vector2 dir)
        {
            if (Contains(box, origin))
            {
                return 0f;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y }, d = { dir.x, dir.y }, lo = { box.min.x, box.min.y }, hi = { box.max.x, box.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return float.PositiveInfinity;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0f ? near : float.PositiveInfinity;
        }

        private static RaycastHit2D Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hit = new RaycastHit2D { distance = float.PositiveInfinity };
            var grow = new Vector2(radius, radius);
            foreach (var c in Colliders(layerMask))
            {
                var box = c.Box();
                float at = Enter((box.min - grow, box.max + grow), origin, dir);
                if (at <= distance && at < hit.distance)
                {
                    hit = new RaycastHit2D { collider = c, distance = at, point = origin + dir * at };
                }
            }
            return hit.collider != null ? hit : default(RaycastHit2D);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0f, direction, distance, layerMask);
        }

        /// <summary>The circle is swept as a square of the same radius.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, distance, layerMask);
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).FirstOrDefault(c => Contains(c.Box(), point));
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).Where(c =>
            {
                var box = c.Box();
                var nearest = new Vector2(Mathf.Clamp(point.x, box.min.x, box.max.x), Mathf.Clamp(point.y, box.min.y, box.max.y));
                return (nearest - point).sqrMagnitude <= radius * radius;
            }).ToArray();
        }

        /// <summary>
        /// One physics step: a solid body is pushed out of the solid colliders that have no body,
        /// the shorter way; a pair with a trigger and a body starts or stops overlapping, and both
        /// objects hear it. A collider that is switched off or destroyed leaves silently.
        /// </summary>
        internal static void Step()
        {
            var all = Colliders(~0);
            var now = new HashSet<(Collider2D, Collider2D)>();
            var bodies = all.Select(c => c.GetComponent<Rigidbody2D>() != null).ToList();
            foreach (var body in all.Where((c, i) => bodies[i] && !c.isTrigger))
            {
                foreach (var wall in all.Where((c, i) => !bodies[i] && !c.isTrigger))
                {
                    var (a, b) = (body.Box(), wall.Box());
                    float left = a.max.x - b.min.x, right = b.max.x - a.min.x, down = a.max.y - b.min.y, up = b.max.y - a.min.y;
                    float push = Math.Min(Math.Min(left, right), Math.Min(down, up));
                    if (push > 0f)
                    {
                        body.transform.position += push == left ? new Vector3(-left, 0f) : push == right ? new Vector3(right, 0f)
                            : push == down ? new Vector3(0f, -down) : new Vector3(0f, up);
                    }
                }
            }
            var boxes = all.Select(c => c.Box()).ToList();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    if ((all[i].isTrigger || all[j].isTrigger) && (bodies[i] || bodies[j]) && all[i].gameObject != all[j].gameObject
                        && boxes[i].min.x < boxes[j].max.x && boxes[j].min.x < boxes[i].max.x
                        && boxes[i].min.y < boxes[j].max.y && boxes[j].min.y < boxes[i].max.y)
                    {
                        now.Add(Key(all[i], all[j]));
                    }
                }
            }
            var alive = new HashSet<Collider2D>(all);
            var entered = now.Where(p => !touching.Contains(p)).ToList();
            // A pair whose collider has been switched off or destroyed sends no exit here, whereas
            // Unity by default sends OnTriggerExit2D when a collider is disabled or destroyed.
            var exited = touching.Where(p => !now.Contains(p) && alive.Contains(p.Item1) && alive.Contains(p.Item2)).ToList();
            touching.Clear();
            touching.UnionWith(now);
            // Only enter and exit are sent; pairs that stay overlapping get no OnTriggerStay2D,
            // whereas Unity sends it on each physics step.
            foreach (var p in entered)
            {
                Send(p, "OnTriggerEnter2D");
            }
            foreach (var p in exited)
            {
                Send(p, "OnTriggerExit2D");
            }
        }

        private static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b)
        {
            return a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
        }

        private static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            if (pair.a && pair.b)
            {
                pair.a.gameObject.SendMessage(message, pair.b);
            }
            if (pair.a && pair.b)
            {
                pair.b.gameObject.SendMessage(message, pair.a);
            }
        }
    }
}
