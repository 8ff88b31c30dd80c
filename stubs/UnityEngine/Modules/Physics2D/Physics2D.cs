// Stand-in for Unity's Physics2D and RaycastHit2D (UnityEngine): world gravity, Linecast against
// the enabled colliders, and, since contacts are not detected here, DeliverCollision and
// DeliverTrigger for the host and the tests to report a contact the way Unity's physics would:
// OnCollisionEnter2D(Collision2D) / OnTriggerEnter2D(Collider2D) sent to both objects, each
// seeing the other, and nothing when either has no enabled collider.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float fraction, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.fraction = fraction;
            this.distance = distance;
        }

        // Null when nothing was hit.
        public Collider2D collider { get; }

        public Vector2 point { get; }

        public Vector2 normal { get; }

        // How far along the cast the hit is, 0 to 1.
        public float fraction { get; }

        public float distance { get; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;

        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        private static readonly Vector2 DefaultGravity = new Vector2(0, -9.81f);

        static Physics2D()
        {
            Engine.OnReset += () => gravity = DefaultGravity;
        }

        public static Vector2 gravity { get; set; } = DefaultGravity;

        // The nearest hit of the segment on an enabled collider of an active object whose layer
        // is in layerMask (triggers included; a start inside a collider hits it at the start, as
        // Unity's default query settings do). Colliders of unsimulated bodies are not there.
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = default;
            float length = (end - start).magnitude;
            foreach (Collider2D collider in Physics2DWorld.ActiveColliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (!collider.Intersect(start, end, out float fraction, out Vector2 normal))
                {
                    continue;
                }
                if (!best || fraction < best.fraction)
                {
                    best = new RaycastHit2D(collider, start + (end - start) * fraction, normal, fraction, fraction * length);
                }
            }
            return best;
        }

        // a and b collided: a is first brought along the line from its collider's centre towards
        // b's to where the two colliders meet, and each is sent OnCollisionEnter2D there, with a
        // Collision2D about the other (whose collider is the other object's own first enabled
        // collider, else its children's first). False, with nothing sent, when either has none.
        public static bool DeliverCollision(GameObject a, GameObject b)
        {
            Collider2D ca = PickCollider(a);
            Collider2D cb = PickCollider(b);
            if (ca == null || cb == null)
            {
                return false;
            }
            Vector2 from = ca.LocalToWorld(ca.offset);
            Vector2 to = cb.LocalToWorld(cb.offset);
            Vector2 point = from;
            if (cb.Intersect(from, to, out float toB, out _) && toB > 0 && ca.Intersect(to, from, out float toA, out _))
            {
                point = from + (to - from) * toB;
                Vector2 edge = to + (from - to) * toA;
                a.transform.position += (Vector3)(point - edge);
            }
            Send(a, ca, "OnCollisionEnter2D", new Collision2D(b, cb, ca, point));
            Send(b, cb, "OnCollisionEnter2D", new Collision2D(a, ca, cb, point));
            return true;
        }

        // a and b started to overlap with a trigger between them: each is sent OnTriggerEnter2D
        // with the other's collider, picked as for DeliverCollision. False, with nothing sent,
        // when either has no enabled collider.
        public static bool DeliverTrigger(GameObject a, GameObject b)
        {
            Collider2D ca = PickCollider(a);
            Collider2D cb = PickCollider(b);
            if (ca == null || cb == null)
            {
                return false;
            }
            Send(a, ca, "OnTriggerEnter2D", cb);
            Send(b, cb, "OnTriggerEnter2D", ca);
            return true;
        }

        // To the collider's object and, as Unity does, also to its body's object when that is a
        // different (parent) object.
        private static void Send(GameObject go, Collider2D own, string message, object argument)
        {
            var targets = new List<GameObject> { go };
            Rigidbody2D body = own != null ? own.attachedRigidbody : null;
            if (body != null && body.gameObject != go)
            {
                targets.Add(body.gameObject);
            }
            foreach (GameObject target in targets)
            {
                if (target != null && target.activeInHierarchy)
                {
                    target.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // An object's own first enabled collider, else the first enabled one of its children.
        private static Collider2D PickCollider(GameObject go)
        {
            if (go == null)
            {
                return null;
            }
            foreach (Collider2D c in go.GetComponents<Collider2D>())
            {
                if (c.enabled)
                {
                    return c;
                }
            }
            foreach (Collider2D c in go.GetComponentsInChildren<Collider2D>())
            {
                if (c.enabled)
                {
                    return c;
                }
            }
            return null;
        }
    }
}
