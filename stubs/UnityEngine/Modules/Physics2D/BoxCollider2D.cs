// Stand-in for Unity's BoxCollider2D (UnityEngine): a `size` rectangle about `offset`, turned
// and scaled with its object.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>
        /// The box has no edgeRadius, so its corners stay sharp, whereas Unity can round them.
        /// </summary>
        private Vector2[] WorldCorners()
        {
            Vector2 h = m_Size / 2;
            Vector2 o = offset;
            return new[]
            {
                LocalToWorld(o + new Vector2(-h.x, -h.y)),
                LocalToWorld(o + new Vector2(h.x, -h.y)),
                LocalToWorld(o + new Vector2(h.x, h.y)),
                LocalToWorld(o + new Vector2(-h.x, h.y)),
            };
        }

        internal override bool Intersect(Vector2 start, Vector2 end, out float fraction, out Vector2 normal)
        {
            return IntersectPolygon(WorldCorners(), start, end, out fraction, out normal);
        }

        internal override void MassProperties(out float area, out float moment, out Vector2 centroid)
        {
            PolygonMass(WorldCorners(), out area, out moment, out centroid);
        }
    }
}
