// Stand-in for Unity's PolygonCollider2D (UnityEngine): an outline of `points` (local, shifted
// by `offset`), turned and scaled with its object.
using System;

namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2[] m_Points = Array.Empty<Vector2>();

        // A copy both ways, as Unity's property gives and takes.
        public Vector2[] points
        {
            get { return (Vector2[])m_Points.Clone(); }
            set { m_Points = value != null ? (Vector2[])value.Clone() : Array.Empty<Vector2>(); }
        }

        private Vector2[] WorldPoints()
        {
            var world = new Vector2[m_Points.Length];
            for (int i = 0; i < world.Length; i++)
            {
                world[i] = LocalToWorld(m_Points[i] + offset);
            }
            return world;
        }

        internal override bool Intersect(Vector2 start, Vector2 end, out float fraction, out Vector2 normal)
        {
            return IntersectPolygon(WorldPoints(), start, end, out fraction, out normal);
        }

        internal override void MassProperties(out float area, out float moment, out Vector2 centroid)
        {
            PolygonMass(WorldPoints(), out area, out moment, out centroid);
        }
    }
}
