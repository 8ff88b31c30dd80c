// Stand-in for Unity's Collider2D (UnityEngine): the base of the 2D shapes. Each shape gives its
// outline in world space (through its transform, so rotation and scale count) for Linecast and
// its area and inertia for the body it is attached to.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [SerializeField]
        private bool m_IsTrigger;

        [SerializeField]
        private Vector2 m_Offset;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        // The shape's centre in the object's local space.
        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        // The body on this object or the nearest parent, which moves the collider.
        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        private void OnEnable()
        {
            Physics2DWorld.Colliders.Add(this);
        }

        private void OnDisable()
        {
            Physics2DWorld.Colliders.Remove(this);
        }

        // Where the segment from start to end first meets the shape: fraction of the way along
        // it and the outward normal there. A start inside the shape meets it at once (fraction 0,
        // the normal facing back along the segment).
        internal abstract bool Intersect(Vector2 start, Vector2 end, out float fraction, out Vector2 normal);

        // Area, polar moment of area about its own centroid, and that centroid, in world units.
        internal abstract void MassProperties(out float area, out float moment, out Vector2 centroid);

        internal Vector2 LocalToWorld(Vector2 local)
        {
            return transform.TransformPoint(new Vector3(local.x, local.y, 0));
        }

        // Segment against a closed outline (any winding, convex or not).
        internal static bool IntersectPolygon(Vector2[] poly, Vector2 start, Vector2 end, out float fraction, out Vector2 normal)
        {
            fraction = 0;
            normal = Vector2.zero;
            if (poly.Length < 3)
            {
                return false;
            }
            Vector2 dir = end - start;
            if (ContainsPoint(poly, start))
            {
                normal = dir.sqrMagnitude > 0 ? -dir.normalized : Vector2.zero;
                return true;
            }
            bool hit = false;
            float best = float.MaxValue;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 a = poly[i];
                Vector2 b = poly[(i + 1) % poly.Length];
                Vector2 edge = b - a;
                float denom = Cross(dir, edge);
                if (Mathf.Abs(denom) < 1e-12f)
                {
                    continue;
                }
                Vector2 ap = a - start;
                float t = Cross(ap, edge) / denom;
                float u = Cross(ap, dir) / denom;
                if (t >= 0 && t <= 1 && u >= 0 && u <= 1 && t < best)
                {
                    best = t;
                    Vector2 n = new Vector2(edge.y, -edge.x).normalized;
                    normal = Vector2.Dot(n, dir) > 0 ? -n : n;
                    hit = true;
                }
            }
            fraction = hit ? best : 0;
            return hit;
        }

        internal static bool ContainsPoint(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                Vector2 a = poly[i];
                Vector2 b = poly[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        // Area, polar moment about the centroid and centroid of a simple polygon.
        internal static void PolygonMass(Vector2[] poly, out float area, out float moment, out Vector2 centroid)
        {
            float a2 = 0;
            Vector2 c = Vector2.zero;
            float jOrigin = 0;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 p = poly[i];
                Vector2 q = poly[(i + 1) % poly.Length];
                float cross = Cross(p, q);
                a2 += cross;
                c += (p + q) * cross;
                jOrigin += cross * (Vector2.Dot(p, p) + Vector2.Dot(p, q) + Vector2.Dot(q, q));
            }
            if (Mathf.Abs(a2) < 1e-12f)
            {
                area = 0;
                moment = 0;
                centroid = poly.Length > 0 ? poly[0] : Vector2.zero;
                return;
            }
            area = Mathf.Abs(a2) / 2;
            centroid = c / (3 * a2);
            moment = Mathf.Abs(jOrigin) / 12 - area * centroid.sqrMagnitude;
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }
    }
}
