// Stand-in for Unity's Rigidbody2D, RigidbodyType2D, ForceMode2D and CollisionDetectionMode2D
// (UnityEngine): a body that the 2D world (Physics2DWorld) moves each fixed step. Dynamic bodies
// integrate gravity times gravityScale, forces and damping; Kinematic ones move by their velocity
// alone; Static ones stay put. The body's position and rotation are its transform's.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1,
    }

    public class Rigidbody2D : Component
    {
        [SerializeField]
        private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;

        [SerializeField]
        private float m_Mass = 1;

        public Vector2 velocity { get; set; }

        // Degrees per second, counterclockwise positive.
        public float angularVelocity { get; set; }

        public float gravityScale { get; set; } = 1;

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        // An unsimulated body is left out of the world: it does not move and its colliders are
        // not hit.
        public bool simulated { get; set; } = true;

        public CollisionDetectionMode2D collisionDetectionMode { get; set; } = CollisionDetectionMode2D.Discrete;

        // Forces and torque gathered until the next step, which applies and clears them.
        [NonSerialized]
        private Vector2 _force;

        [NonSerialized]
        private float _torque;

        static Rigidbody2D()
        {
            Physics2DWorld.EnsureRunning();
        }

        private void OnEnable()
        {
            Physics2DWorld.Bodies.Add(this);
        }

        private void OnDisable()
        {
            Physics2DWorld.Bodies.Remove(this);
        }

        // Changing to Static stops the body, as in Unity.
        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    velocity = Vector2.zero;
                    angularVelocity = 0;
                }
                _force = Vector2.zero;
                _torque = 0;
            }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Mathf.Max(0.0001f, value); }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set
            {
                Vector3 p = transform.position;
                transform.position = new Vector3(value.x, value.y, p.z);
            }
        }

        // Degrees about z.
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set
            {
                Vector3 e = transform.eulerAngles;
                transform.rotation = Quaternion.Euler(e.x, e.y, value);
            }
        }

        // Force: applied over the next step. Impulse: changes the velocity at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / m_Mass;
            }
            else
            {
                _force += force;
            }
        }

        // A force at a world point also turns the body about its centre.
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            Vector2 arm = position - this.position;
            float torque = arm.x * force.y - arm.y * force.x;
            AddForce(force, mode);
            if (mode == ForceMode2D.Impulse)
            {
                angularVelocity += torque / Inertia() * Mathf.Rad2Deg;
            }
            else
            {
                _torque += torque;
            }
        }

        // The velocity part of a fixed step: gravity, gathered forces, damping.
        internal void IntegrateVelocity(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                velocity += (Physics2D.gravity * gravityScale + _force / m_Mass) * dt;
                velocity *= 1f / (1f + dt * drag);
                angularVelocity += _torque / Inertia() * Mathf.Rad2Deg * dt;
                angularVelocity *= 1f / (1f + dt * angularDrag);
            }
            _force = Vector2.zero;
            _torque = 0;
        }

        // The position part of a fixed step, written to the transform.
        internal void IntegratePosition(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Static)
            {
                return;
            }
            if (velocity != Vector2.zero)
            {
                position += velocity * dt;
            }
            if (angularVelocity != 0)
            {
                rotation += angularVelocity * dt;
            }
        }

        // Moment of inertia about the body's position, with the mass spread over the colliders
        // attached to it by area (a body without colliders counts as a unit disc).
        private float Inertia()
        {
            float area = 0;
            float moment = 0;
            foreach (Collider2D collider in GetComponentsInChildren<Collider2D>())
            {
                if (collider.attachedRigidbody != this)
                {
                    continue;
                }
                collider.MassProperties(out float a, out float j, out Vector2 centre);
                area += a;
                moment += j + a * (centre - position).sqrMagnitude;
            }
            if (area <= 0)
            {
                return m_Mass * 0.5f;
            }
            return Mathf.Max(1e-6f, m_Mass * moment / area);
        }
    }
}
