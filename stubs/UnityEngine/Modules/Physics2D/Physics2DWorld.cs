// Part of the stand-in for Unity's 2D physics (UnityEngine): the world of enabled bodies,
// colliders and joints, stepped in each fixed step of the player loop (Engine.OnPhysicsStep):
// velocities (gravity, forces), then joints on velocities, then positions, then joints on
// positions. Contacts are not detected (the host reports them through Physics2D.Deliver*).
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Physics2DWorld
    {
        internal static readonly ActiveSet<Rigidbody2D> Bodies = new ActiveSet<Rigidbody2D>();
        internal static readonly ActiveSet<Collider2D> Colliders = new ActiveSet<Collider2D>();
        internal static readonly ActiveSet<DistanceJoint2D> Joints = new ActiveSet<DistanceJoint2D>();

        static Physics2DWorld()
        {
            Engine.OnPhysicsStep += Step;
        }

        // Touching the class subscribes the step once.
        internal static void EnsureRunning()
        {
        }

        internal static IEnumerable<Collider2D> ActiveColliders()
        {
            foreach (Collider2D collider in Colliders.Live())
            {
                if (!collider.isActiveAndEnabled)
                {
                    continue;
                }
                Rigidbody2D body = collider.attachedRigidbody;
                if (body == null || body.simulated)
                {
                    yield return collider;
                }
            }
        }

        private static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Rigidbody2D> bodies = Bodies.Live().FindAll(b => b.simulated && b.gameObject.activeInHierarchy);
            List<DistanceJoint2D> joints = Joints.Live().FindAll(j => j.isActiveAndEnabled);
            foreach (Rigidbody2D body in bodies)
            {
                body.IntegrateVelocity(dt);
            }
            foreach (DistanceJoint2D joint in joints)
            {
                joint.SolveVelocity(joint.GetComponent<Rigidbody2D>());
            }
            foreach (Rigidbody2D body in bodies)
            {
                if (body != null)
                {
                    body.IntegratePosition(dt);
                }
            }
            foreach (DistanceJoint2D joint in joints)
            {
                joint.SolvePosition(joint.GetComponent<Rigidbody2D>());
            }
        }
    }
}
