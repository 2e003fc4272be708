// Stand-in for the Unity engine: 2-D and 3-D colliders and ray queries (real segment-vs-box geometry), LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Component
    {
        public bool enabled = true;
        public Vector2 offset;
        /// <summary>Distance along the unit direction where the ray first meets the collider, or -1.</summary>
        internal virtual float Cast(Vector2 o, Vector2 d) { return -1f; }
        internal Vector2 Center { get { return (Vector2)transform.position + Vector2Scale(offset, transform.lossyScale); } }
        internal static Vector2 Vector2Scale(Vector2 a, Vector3 s) { return new Vector2(a.x * s.x, a.y * s.y); }
    }

    /// <summary>World box: transform position + offset, size times lossy scale (no rotation).</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override float Cast(Vector2 o, Vector2 d)
        {
            Vector2 c = Center, s = Vector2Scale(size, transform.lossyScale);
            float hx = Math.Abs(s.x) / 2, hy = Math.Abs(s.y) / 2;
            return Physics2D.Slab(new[] { o.x, o.y }, new[] { d.x, d.y }, new[] { c.x - hx, c.y - hy }, new[] { c.x + hx, c.y + hy });
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    /// <summary>Queries the enabled 2-D colliders on active objects; a ray starting inside a collider hits it at
    /// distance 0; hits come sorted by distance; layer mask bit = 1 &lt;&lt; gameObject.layer.</summary>
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : new RaycastHit2D();
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Query(origin, direction.normalized, distance, layerMask);
        }
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = end - start;
            return Query(start, d.normalized, d.magnitude, layerMask);
        }

        private static RaycastHit2D[] Query(Vector2 o, Vector2 dir, float max, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            List<Component> all = EngineDriver._components;
            for (int i = 0; i < all.Count; i++)
            {
                Collider2D col = all[i] as Collider2D;
                if (col == null || col._destroyed || !col.enabled || !col.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << col.gameObject.layer)) == 0) continue;
                float t = col.Cast(o, dir);
                if (t < 0 || t > max) continue;
                hits.Add(new RaycastHit2D { collider = col, point = o + dir * t, distance = t });
            }
            // Stable: equal distances keep creation order.
            RaycastHit2D[] arr = hits.ToArray();
            int[] order = new int[arr.Length];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (a, b) => arr[a].distance != arr[b].distance ? arr[a].distance.CompareTo(arr[b].distance) : a.CompareTo(b));
            RaycastHit2D[] sorted = new RaycastHit2D[arr.Length];
            for (int i = 0; i < order.Length; i++) sorted[i] = arr[order[i]];
            return sorted;
        }

        /// <summary>Ray (unit direction) against an axis-aligned box: entry distance (0 if inside), or -1.</summary>
        internal static float Slab(float[] o, float[] d, float[] min, float[] max)
        {
            double tmin = 0, tmax = double.PositiveInfinity;
            for (int i = 0; i < o.Length; i++)
            {
                if (Math.Abs(d[i]) < 1e-9)
                {
                    if (o[i] < min[i] - 1e-6 || o[i] > max[i] + 1e-6) return -1f;
                    continue;
                }
                double t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { double x = t1; t1 = t2; t2 = x; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax + 1e-6) return -1f;
            }
            // A ray that starts on a box's edge and leaves it does not hit that box.
            if (tmax <= 1e-4) return -1f;
            return (float)tmin;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual float Cast(Ray ray) { return -1f; }
    }

    /// <summary>World box: position + center, size times lossy scale (no rotation).</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override float Cast(Ray ray)
        {
            Vector3 s = transform.lossyScale, c = transform.position + Vector3.Scale(center, s), h = Vector3.Scale(size, s) * 0.5f;
            h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
            return Physics2D.Slab(new[] { ray.origin.x, ray.origin.y, ray.origin.z }, new[] { ray.direction.x, ray.direction.y, ray.direction.z },
                new[] { c.x - h.x, c.y - h.y, c.z - h.z }, new[] { c.x + h.x, c.y + h.y, c.z + h.z });
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    /// <summary>Carried by OnCollision* messages, which this stand-in never sends (no rigid bodies).</summary>
    public class Collision { }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>The nearest enabled 3-D collider on an active object along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (Component c in EngineDriver._components.ToArray())
            {
                Collider col = c as Collider;
                if (col == null || col._destroyed || !col.enabled || !col.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << col.gameObject.layer)) == 0) continue;
                float t = col.Cast(ray);
                if (t < 0 || t > maxDistance || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = col };
            }
            return hitInfo.collider != null;
        }
    }

    /// <summary>A fixed layer table: the engine's built-in layers, then the game's from 8 on.</summary>
    public struct LayerMask
    {
        private static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Tile", "TileContainer", "Blocker", "Spawner", "GuideMask" };
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);
        }
    }
}
