// Stand-in for Unity's Collision2D and ContactPoint2D (UnityEngine): what each object of a
// contact is told about the other one (Physics2D.DeliverCollision builds them).
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        internal ContactPoint2D(Vector2 point, Collider2D collider, Collider2D otherCollider)
        {
            this.point = point;
            this.collider = collider;
            this.otherCollider = otherCollider;
        }

        // The contact point in world space.
        public Vector2 point { get; }

        // The other object's collider.
        public Collider2D collider { get; }

        // The receiving object's own collider.
        public Collider2D otherCollider { get; }
    }

    public class Collision2D
    {
        private readonly GameObject _other;
        private readonly ContactPoint2D[] _contacts;

        internal Collision2D(GameObject other, Collider2D collider, Collider2D otherCollider, Vector2 point)
        {
            _other = other;
            this.collider = collider;
            this.otherCollider = otherCollider;
            _contacts = new[] { new ContactPoint2D(point, collider, otherCollider) };
        }

        // The other object's collider.
        public Collider2D collider { get; }

        // The receiving object's own collider.
        public Collider2D otherCollider { get; }

        // The other object.
        public GameObject gameObject
        {
            get { return collider != null ? collider.gameObject : _other; }
        }

        // A copy, as Unity's property gives.
        public ContactPoint2D[] contacts
        {
            get { return (ContactPoint2D[])_contacts.Clone(); }
        }
    }
}
