// Stand-in for Cinemachine's CinemachineConfiner (Cinemachine): keeps the point its virtual camera
// centres on inside the bounding box of m_BoundingShape2D (a PolygonCollider2D's outline in world
// space). The box is cached; InvalidatePathCache makes it read again, as after the shape changes.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineConfiner : MonoBehaviour
    {
        public Collider2D m_BoundingShape2D;

        private Collider2D cachedShape;
        private bool hasBounds;
        private Vector2 min;
        private Vector2 max;

        public void InvalidatePathCache()
        {
            cachedShape = null;
        }

        internal Vector2 Confine(Vector2 point)
        {
            if (m_BoundingShape2D == null)
            {
                return point;
            }
            if (!ReferenceEquals(cachedShape, m_BoundingShape2D))
            {
                cachedShape = m_BoundingShape2D;
                ReadBounds();
            }
            if (!hasBounds)
            {
                return point;
            }
            return new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
        }

        private void ReadBounds()
        {
            hasBounds = false;
            if (!(m_BoundingShape2D is PolygonCollider2D polygon))
            {
                return;
            }
            foreach (var local in polygon.points)
            {
                Vector2 world = polygon.transform.TransformPoint(local + polygon.offset);
                min = hasBounds ? Vector2.Min(min, world) : world;
                max = hasBounds ? Vector2.Max(max, world) : world;
                hasBounds = true;
            }
        }
    }
}
