// Stand-in for the Unity engine (not Unity's code): 2D colliders and queries over their world bounds and layers.
// There is no physics simulation: bodies keep their settings, collisions are sent by EngineDriver.Collide.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        internal virtual Vector2[] Corners() => new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, 0.5f) };
        public Bounds bounds => Bounds.Around(Corners().Select(p => transform.TransformPoint(p + offset)).ToArray());
        /// <summary>
        /// Tests against the collider's axis-aligned world bounds, so a rotated box or a polygon
        /// also matches points in the empty corners of that box; Unity tests the actual shape.
        /// </summary>
        public bool OverlapPoint(Vector2 point) => bounds.Contains(point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        internal override Vector2[] Corners() => new[] { size * -0.5f, size * 0.5f, new Vector2(size.x, -size.y) * 0.5f, new Vector2(-size.x, size.y) * 0.5f };
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        internal override Vector2[] Corners() => points;
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
    }

    public class Collision2D
    {
        public Collision2D(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~4;

        static IEnumerable<Collider2D> Colliders(int layerMask) => EngineDriver.objects
            .Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
            .SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        /// <summary>
        /// Each hit is where the ray enters a collider's world bounds rather than its shape, unlike
        /// Unity, so distances to rotated boxes or polygons can come out shorter.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.magnitude > 0 ? direction / direction.magnitude : Vector2.zero;
            foreach (Collider2D c in Colliders(layerMask))
            {
                float? t = Enter(c.bounds, origin, dir, distance > 0 && dir.magnitude > 0 ? distance : 0);
                if (t.HasValue) hits.Add(new RaycastHit2D { collider = c, distance = t.Value });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) => Colliders(layerMask).Where(c => c.OverlapPoint(point)).ToArray();

        // Where a ray starting at o enters the box (0 when it starts inside), within distance.
        static float? Enter(Bounds b, Vector2 o, Vector2 d, float distance)
        {
            float lo = 0, hi = distance;
            float[] origin = { o.x, o.y }, dir = { d.x, d.y }, min = { b.min.x, b.min.y }, max = { b.max.x, b.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return null;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                lo = Math.Max(lo, Math.Min(t1, t2));
                hi = Math.Min(hi, Math.Max(t1, t2));
                if (lo > hi) return null;
            }
            return lo;
        }
    }
}
