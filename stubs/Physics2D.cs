// Stand-in for the Unity engine (not Unity itself): 2D colliders and point/box overlap queries (no rotation or scale).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        internal Vector2 Center => (Vector2)transform.position + offset;
        internal virtual Vector2 Extents => Vector2.zero;

        public Bounds bounds => new Bounds(Center, Extents * 2f);

        internal virtual bool Contains(Vector2 p) => false;
        // Strict overlap with an axis-aligned box: touching edges do not count.
        internal virtual bool OverlapsBox(Vector2 center, Vector2 half) => false;

        // The point itself if inside, else the nearest point on the shape.
        public virtual Vector2 ClosestPoint(Vector2 position) => Center;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 Extents => size * 0.5f;

        internal override bool Contains(Vector2 p)
        {
            Vector2 c = Center, h = Extents;
            return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
        }

        internal override bool OverlapsBox(Vector2 center, Vector2 half)
        {
            Vector2 c = Center, h = Extents;
            return Math.Abs(center.x - c.x) < h.x + half.x && Math.Abs(center.y - c.y) < h.y + half.y;
        }

        public override Vector2 ClosestPoint(Vector2 position)
        {
            Vector2 c = Center, h = Extents;
            return new Vector2(Mathf.Clamp(position.x, c.x - h.x, c.x + h.x), Mathf.Clamp(position.y, c.y - h.y, c.y + h.y));
        }
    }

    // Queries see enabled colliders on active objects, in creation order.
    public static class Physics2D
    {
        static bool Live(Collider2D c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;

        public static Collider2D OverlapPoint(Vector2 point)
        {
            foreach (Collider2D c in EngineLoop.colliders)
                if (Live(c) && c.Contains(point)) return c;
            return null;
        }

        /// <summary>
        /// The angle argument is ignored, so the query box is never rotated; Unity rotates the box
        /// by that angle.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            var hits = new List<Collider2D>();
            foreach (Collider2D c in EngineLoop.colliders)
                if (Live(c) && c.OverlapsBox(point, size * 0.5f)) hits.Add(c);
            return hits.ToArray();
        }
    }
}
