// Stand-in for Unity's DistanceJoint2D (UnityEngine): while enabled it keeps the body on its
// object at `distance` from the connected body (or from the world point connectedAnchor when
// there is none), or at most that far with maxDistanceOnly. Each fixed step the world takes the
// radial part out of the body's velocity and puts the body back on the circle.
using System;

namespace UnityEngine
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class DistanceJoint2D : Behaviour
    {
        [SerializeField]
        private float m_Distance = 1;

        [SerializeField]
        private bool m_AutoConfigureDistance = true;

        // Whether the automatic distance has been measured yet (once, on the first step).
        [NonSerialized]
        private bool _configured;

        public Rigidbody2D connectedBody { get; set; }

        public Vector2 connectedAnchor { get; set; }

        public bool maxDistanceOnly { get; set; }

        // Setting a distance turns the automatic distance off, so the value set is kept.
        public float distance
        {
            get { return m_Distance; }
            set
            {
                m_Distance = value;
                m_AutoConfigureDistance = false;
            }
        }

        // When on, the distance is the bodies' separation when the joint first acts.
        public bool autoConfigureDistance
        {
            get { return m_AutoConfigureDistance; }
            set { m_AutoConfigureDistance = value; }
        }

        private void OnEnable()
        {
            Physics2DWorld.Joints.Add(this);
        }

        private void OnDisable()
        {
            Physics2DWorld.Joints.Remove(this);
        }

        private Vector2 Anchor(out Vector2 anchorVelocity)
        {
            Rigidbody2D other = connectedBody;
            if (other != null)
            {
                anchorVelocity = other.bodyType == RigidbodyType2D.Static ? Vector2.zero : other.velocity;
                return other.position;
            }
            anchorVelocity = Vector2.zero;
            return connectedAnchor;
        }

        private bool Acts(Rigidbody2D body)
        {
            return body != null && body.simulated && body.bodyType == RigidbodyType2D.Dynamic;
        }

        // Before positions move: no speed away from (or, unless maxDistanceOnly, towards) the
        // anchor relative to it.
        internal void SolveVelocity(Rigidbody2D body)
        {
            if (!Acts(body))
            {
                return;
            }
            Vector2 anchor = Anchor(out Vector2 anchorVelocity);
            if (m_AutoConfigureDistance && !_configured)
            {
                m_Distance = (body.position - anchor).magnitude;
            }
            _configured = true;
            Vector2 r = body.position - anchor;
            float length = r.magnitude;
            if (length < 1e-6f)
            {
                return;
            }
            Vector2 n = r / length;
            float radial = Vector2.Dot(body.velocity - anchorVelocity, n);
            if (maxDistanceOnly && (length < m_Distance || radial <= 0))
            {
                return;
            }
            body.velocity -= n * radial;
        }

        // After positions move: back onto the circle (or inside it with maxDistanceOnly).
        internal void SolvePosition(Rigidbody2D body)
        {
            if (!Acts(body))
            {
                return;
            }
            Vector2 anchor = Anchor(out _);
            Vector2 r = body.position - anchor;
            float length = r.magnitude;
            if (maxDistanceOnly && length <= m_Distance)
            {
                return;
            }
            Vector2 n = length < 1e-6f ? Vector2.down : r / length;
            body.position = anchor + n * m_Distance;
        }
    }
}
