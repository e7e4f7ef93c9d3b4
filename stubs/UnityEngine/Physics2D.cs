// Plain stand-in for Unity's API (no engine, no rendering): 2D colliders and the point query the game makes, in world
// coordinates from the transforms.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        // The collider's outline in world coordinates.
        internal abstract List<Vector2[]> WorldPaths();

        internal bool Contains(Vector2 p)
        {
            bool inside = false;
            foreach (Vector2[] path in WorldPaths())
            {
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x) inside = !inside;
                }
            }
            return inside;
        }

        // Points inside the collider to point at: the middle of each outline, then halfway and most of the way to its corners.
        internal List<Vector2> Points()
        {
            List<Vector2> points = new List<Vector2>();
            foreach (float f in new[] { 0f, 0.5f, 0.85f })
            {
                foreach (Vector2[] path in WorldPaths())
                {
                    Vector2 middle = Vector2.zero;
                    foreach (Vector2 corner in path) middle = middle + corner * (1f / path.Length);
                    foreach (Vector2 corner in f == 0f ? new[] { middle } : path) points.Add(middle + (corner - middle) * f);
                }
            }
            return points.FindAll(Contains);
        }

        protected Vector2[] ToWorld(Vector2[] local)
        {
            Vector2[] world = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++) world[i] = transform.TransformPoint(local[i]);
            return world;
        }
    }

    // A unit square around the object's centre (the size of a blank sprite).
    public class BoxCollider2D : Collider2D
    {
        internal override List<Vector2[]> WorldPaths()
        {
            return new List<Vector2[]> { ToWorld(new[] { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) }) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) } };

        public int pathCount { get { return paths.Count; } }

        public Vector2[] GetPath(int index) { return (Vector2[])paths[index].Clone(); }

        public void SetPath(int index, Vector2[] points)
        {
            while (paths.Count <= index) paths.Add(new Vector2[0]);
            paths[index] = (Vector2[])points.Clone();
        }

        internal override List<Vector2[]> WorldPaths() { return paths.ConvertAll(ToWorld); }
    }

    public struct RaycastHit2D
    {
        public Transform transform { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) { return hit.transform != null; }
    }

    public static class Physics2D
    {
        // The game casts with a zero direction: a point query. The hit is the live collider in the layer mask that holds
        // the origin, the one nearest the camera (lowest z) if several do.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Collider2D best = null;
            foreach (Transform t in Engine.AllTransforms())
            {
                if (!t.gameObject.activeInHierarchy || (layerMask & (1 << t.gameObject.layer)) == 0) continue;
                foreach (Component c in t.gameObject.components)
                {
                    if (c is Collider2D col && col.enabled && !col.destroyed && col.Contains(origin) && (best == null || t.position.z < best.transform.position.z)) best = col;
                }
            }
            return new RaycastHit2D { transform = best == null ? null : best.transform };
        }
    }
}
