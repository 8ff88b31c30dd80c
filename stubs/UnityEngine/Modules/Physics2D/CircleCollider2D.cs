// Stand-in for Unity's CircleCollider2D (UnityEngine): a circle of `radius` about `offset`,
// scaled by the larger of the object's x and y scale, as Unity does.
namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        [SerializeField]
        private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        private void World(out Vector2 centre, out float r)
        {
            centre = LocalToWorld(offset);
            Vector3 scale = transform.lossyScale;
            r = m_Radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
        }

        internal override bool Intersect(Vector2 start, Vector2 end, out float fraction, out Vector2 normal)
        {
            World(out Vector2 c, out float r);
            fraction = 0;
            normal = Vector2.zero;
            Vector2 d = end - start;
            Vector2 f = start - c;
            if (f.sqrMagnitude <= r * r)
            {
                normal = d.sqrMagnitude > 0 ? -d.normalized : Vector2.zero;
                return true;
            }
            float a = Vector2.Dot(d, d);
            if (a < 1e-12f)
            {
                return false;
            }
            float b = 2 * Vector2.Dot(f, d);
            float disc = b * b - 4 * a * (f.sqrMagnitude - r * r);
            if (disc < 0)
            {
                return false;
            }
            float t = (-b - Mathf.Sqrt(disc)) / (2 * a);
            if (t < 0 || t > 1)
            {
                return false;
            }
            fraction = t;
            normal = (start + d * t - c).normalized;
            return true;
        }

        internal override void MassProperties(out float area, out float moment, out Vector2 centroid)
        {
            World(out centroid, out float r);
            area = Mathf.PI * r * r;
            moment = area * r * r / 2;
        }
    }
}
