// A plain stand-in for the Unity engine, written for this project: rigidbodies moved by their
// forces and velocities, box colliders that report where they overlap, rays, and the camera that
// casts them. The one collision response is that a body's solid box is kept out of the solid boxes
// of objects without a Rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true;
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] public Vector3 angularVelocity;

        public Vector3 worldCenterOfMass => transform.position;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode);

        /// <summary>The body turns as a unit sphere of its mass would.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode);

        Vector3 Change(Vector3 amount, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return amount / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse: return amount / mass;
                default: return amount;
            }
        }

        public bool IsSleeping() => false;

        public void WakeUp() { }
    }

    /// <summary>A box of the given size about the transform's position; the rotation is not taken into account.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool live => enabled && !destroyed && gameObject.activeInHierarchy;
        internal Vector3 min => transform.position + center - size / 2;
        internal Vector3 max => transform.position + center + size / 2;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public Vector3 impactForceSum;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal static readonly List<(Collider, Collider)> contacts = new List<(Collider, Collider)>();

        /// <summary>
        /// Moves the bodies, each axis in turn, where a move that would take a body's solid box into the
        /// solid box of an object without a Rigidbody is undone and the body's velocity on that axis
        /// set to 0. Then tells both sides of every pair of boxes that overlap, where at least one has
        /// a Rigidbody: OnTriggerEnter, Stay and Exit when one is a trigger, otherwise
        /// OnCollisionEnter. A pair that ends because one side was switched off hears nothing.
        /// </summary>
        internal static void Step(float dt)
        {
            var colliders = new List<Collider>();
            var bodies = new List<Rigidbody>();
            foreach (GameObject go in Engine.Objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component component in go.components)
                {
                    if (component is Rigidbody body) bodies.Add(body);
                    else if (component is Collider collider && collider.enabled) colliders.Add(collider);
                }
            }
            List<Collider> walls = colliders.FindAll(wall => !wall.isTrigger && wall.GetComponent<Rigidbody>() == null);
            foreach (Rigidbody body in bodies)
            {
                if (body.useGravity) body.velocity += gravity * dt;
                Collider box = body.GetComponent<Collider>();
                bool solid = box != null && box.enabled && !box.isTrigger;
                foreach (Vector3 axis in new[] { Vector3.right, Vector3.up, Vector3.forward })
                {
                    Vector3 move = axis * Vector3.Dot(body.velocity, axis) * dt;
                    if (solid && walls.Exists(wall => !Overlap(box.min, box.max, wall) && Overlap(box.min + move, box.max + move, wall))) body.velocity -= axis * Vector3.Dot(body.velocity, axis);
                    else body.transform.position += move;
                }
                float speed = body.angularVelocity.magnitude;
                if (speed > 0) body.transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, body.angularVelocity) * body.transform.rotation;
            }
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                bool bodyA = colliders[i].GetComponent<Rigidbody>() != null;
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((bodyA || colliders[j].GetComponent<Rigidbody>() != null) && Overlap(colliders[i], colliders[j])) now.Add((colliders[i], colliders[j]));
                }
            }
            var before = new HashSet<(Collider, Collider)>(contacts);
            var after = new HashSet<(Collider, Collider)>(now);
            contacts.Clear();
            contacts.AddRange(now);
            foreach ((Collider a, Collider b) in now)
            {
                if (!a.live || !b.live) continue;
                bool trigger = a.isTrigger || b.isTrigger;
                if (before.Contains((a, b)))
                {
                    if (trigger) Tell(a, b, "OnTriggerStay");
                }
                else if (trigger)
                {
                    Tell(a, b, "OnTriggerEnter");
                }
                else
                {
                    Vector3 velocityA = Velocity(a), velocityB = Velocity(b);
                    Send(a, "OnCollisionEnter", new Collision { collider = b, relativeVelocity = velocityA - velocityB, impactForceSum = velocityA - velocityB });
                    if (a.live && b.live) Send(b, "OnCollisionEnter", new Collision { collider = a, relativeVelocity = velocityB - velocityA, impactForceSum = velocityB - velocityA });
                }
            }
            foreach ((Collider a, Collider b) in before)
            {
                if (!after.Contains((a, b)) && a.live && b.live && (a.isTrigger || b.isTrigger)) Tell(a, b, "OnTriggerExit");
            }
        }

        static Vector3 Velocity(Collider collider)
        {
            Rigidbody body = collider.GetComponent<Rigidbody>();
            return body != null ? body.velocity : Vector3.zero;
        }

        static void Tell(Collider a, Collider b, string message)
        {
            Send(a, message, b);
            if (a.live && b.live) Send(b, message, a);
        }

        static void Send(Collider to, string message, object argument)
        {
            foreach (Component component in to.gameObject.components.ToArray())
            {
                if (component.awoken && !component.destroyed) Engine.Send(component, message, argument);
            }
        }

        static bool Overlap(Collider a, Collider b) => Overlap(a.min, a.max, b);

        static bool Overlap(Vector3 minA, Vector3 maxA, Collider b)
        {
            Vector3 minB = b.min, maxB = b.max;
            return minA.x < maxB.x && minB.x < maxA.x && minA.y < maxB.y && minB.y < maxA.y && minA.z < maxB.z && minB.z < maxA.z;
        }

        /// <summary>The nearest box that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (GameObject go in Engine.Objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component component in go.components)
                {
                    if (!(component is Collider collider) || !collider.enabled) continue;
                    float near = 0, far = float.MaxValue;
                    Vector3 min = collider.min, max = collider.max;
                    if (Slab(ray.origin.x, ray.direction.x, min.x, max.x, ref near, ref far)
                        && Slab(ray.origin.y, ray.direction.y, min.y, max.y, ref near, ref far)
                        && Slab(ray.origin.z, ray.direction.z, min.z, max.z, ref near, ref far)
                        && near < best)
                    {
                        best = near;
                        hitInfo = new RaycastHit { collider = collider, distance = near, point = ray.origin + ray.direction * near };
                    }
                }
            }
            return hitInfo.collider != null;
        }

        static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(direction) < 1e-8f) return origin >= min && origin <= max;
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (go.activeInHierarchy && camera != null && camera.enabled && go.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }

        /// <summary>A ray from the camera through the screen point, from its field of view and aspect.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float height = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float x = (2 * position.x / Screen.width - 1) * height * aspect;
            float y = (2 * position.y / Screen.height - 1) * height;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
    }
}
