// Stand-in for the Unity engine (UnityEngine): the physics step that the frame loop runs after
// FixedUpdate. It integrates every awake Rigidbody (forces, gravity, drag, constraints), puts the
// bodies of the locked joints back at their poses on their connected bodies (the limited ones within
// their limits), finds the collider pairs that overlap (but for the layers that the project's
// settings keep apart and the objects that a joint connects), pushes moving bodies out of the solid
// colliders that it does not move (no friction) and sends the trigger and collision messages, made
// from the contacts as they were found (Enter when a pair starts overlapping, Stay while it does, Exit
// when it stops or a side is gone), to the scripts on both objects and on their rigidbodies' objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal static class PhysicsWorld
    {
        internal static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

        private sealed class Contact
        {
            public Collider First;
            public Collider Second;
            public bool IsTrigger;
        }

        private struct LiveCollider
        {
            public Collider Collider;
            public ColliderShape Shape;
            public Bounds Bounds;
            public Rigidbody Body;
        }

        private static readonly List<Collider> s_colliders = new List<Collider>();
        private static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
        private static readonly List<Joint> s_joints = new List<Joint>();
        private static Dictionary<(int, int), Contact> s_contacts = new Dictionary<(int, int), Contact>();
        private static readonly bool[,] s_ignoredLayers = new bool[32, 32];

        internal static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            s_ignoredLayers[layer1, layer2] = ignore;
            s_ignoredLayers[layer2, layer1] = ignore;
        }

        internal static void ResetLayerCollisions()
        {
            Array.Clear(s_ignoredLayers, 0, s_ignoredLayers.Length);
        }

        internal static void Register(Collider collider)
        {
            if (!s_colliders.Any(c => ReferenceEquals(c, collider)))
            {
                s_colliders.Add(collider);
            }
        }

        internal static void Unregister(Collider collider)
        {
            s_colliders.RemoveAll(c => ReferenceEquals(c, collider));
        }

        internal static void Register(Rigidbody body)
        {
            if (!s_bodies.Any(b => ReferenceEquals(b, body)))
            {
                s_bodies.Add(body);
            }
        }

        internal static void Unregister(Rigidbody body)
        {
            s_bodies.RemoveAll(b => ReferenceEquals(b, body));
        }

        internal static void Register(Joint joint)
        {
            if (!s_joints.Any(j => ReferenceEquals(j, joint)))
            {
                s_joints.Add(joint);
            }
        }

        internal static void Unregister(Joint joint)
        {
            s_joints.RemoveAll(j => ReferenceEquals(j, joint));
        }

        /// <summary>The colliders that have woken, in the order they woke (callers filter by IsLive).</summary>
        internal static IReadOnlyList<Collider> Colliders()
        {
            return s_colliders;
        }

        internal static void Step(float deltaTime)
        {
            Integrate(deltaTime);
            SolveJoints();
            UpdateContacts();
        }

        // A joint whose linear motions are locked puts its body back at the pose that it had on the
        // connected body, and one whose linear motions are limited brings it back within the limit of
        // that place, as the engine's projection does; they are solved in the order they were made.
        private static void SolveJoints()
        {
            foreach (ConfigurableJoint joint in s_joints.OfType<ConfigurableJoint>().ToList())
            {
                ConfigurableJointMotion motion = joint.xMotion;
                if (!joint.IsLive || motion == ConfigurableJointMotion.Free || joint.yMotion != motion || joint.zMotion != motion)
                {
                    continue;
                }
                if (!joint.m_hasPose)
                {
                    joint.KeepPose();
                }
                Transform connected = joint.connectedBody.transform;
                Vector3 place = connected.TransformPoint(joint.m_connectedPosition);
                if (motion == ConfigurableJointMotion.Locked)
                {
                    joint.transform.SetPositionAndRotation(place, connected.rotation * joint.m_connectedRotation);
                }
                else if ((joint.transform.position - place).magnitude > joint.linearLimit.limit)
                {
                    joint.transform.position = place + Vector3.ClampMagnitude(joint.transform.position - place, joint.linearLimit.limit);
                }
            }
        }

        // As the engine makes no contact between two bodies that a joint connects, the stand-in, whose
        // objects stand for their jointed parts (see SolveContacts), makes none between two objects.
        private static HashSet<(Transform, Transform)> JoinedObjects()
        {
            HashSet<(Transform, Transform)> joined = new HashSet<(Transform, Transform)>();
            foreach (Joint joint in s_joints)
            {
                if (joint.IsLive && joint.transform.root != joint.connectedBody.transform.root)
                {
                    joined.Add((joint.transform.root, joint.connectedBody.transform.root));
                    joined.Add((joint.connectedBody.transform.root, joint.transform.root));
                }
            }
            return joined;
        }

        private static int Depth(Transform transform)
        {
            int depth = 0;
            for (Transform t = transform.m_parent; t != null; t = t.m_parent)
            {
                depth++;
            }
            return depth;
        }

        // Every body's new world pose is found from its pose before the step, then written parents
        // first, so that a body moved by the physics does not carry a child body along with it.
        private static void Integrate(float deltaTime)
        {
            List<Rigidbody> bodies = s_bodies.Where(b => b.IsLive).OrderBy(b => Depth(b.transform)).ToList();
            Vector3[] positions = new Vector3[bodies.Count];
            Quaternion[] rotations = new Quaternion[bodies.Count];
            bool[] moved = new bool[bodies.Count];
            for (int i = 0; i < bodies.Count; i++)
            {
                Rigidbody body = bodies[i];
                positions[i] = body.transform.position;
                rotations[i] = body.transform.rotation;
            }
            for (int i = 0; i < bodies.Count; i++)
            {
                Rigidbody body = bodies[i];
                if (!body.isKinematic)
                {
                    Advance(body, deltaTime, ref positions[i], ref rotations[i]);
                    moved[i] = true;
                }
                if (body.m_hasTargetPosition)
                {
                    positions[i] = body.m_targetPosition;
                    moved[i] = true;
                }
                body.ClearForces();
                body.m_hasTargetPosition = false;
            }
            for (int i = 0; i < bodies.Count; i++)
            {
                if (moved[i] && bodies[i].IsLive)
                {
                    bodies[i].transform.SetPositionAndRotation(positions[i], rotations[i]);
                }
            }
        }

        private static void Advance(Rigidbody body, float deltaTime, ref Vector3 position, ref Quaternion rotation)
        {
            float mass = body.mass;
            Vector3 velocity = body.velocity + (body.m_force / mass + body.m_acceleration) * deltaTime + body.m_impulse / mass + body.m_velocityChange;
            if (body.useGravity)
            {
                velocity += Gravity * deltaTime;
            }
            velocity *= Mathf.Clamp01(1f - body.drag * deltaTime);
            float inertia = body.Inertia;
            Vector3 angularVelocity = body.angularVelocity + (body.m_torque / inertia + body.m_angularAcceleration) * deltaTime
                + body.m_angularImpulse / inertia + body.m_angularVelocityChange;
            angularVelocity *= Mathf.Clamp01(1f - body.angularDrag * deltaTime);
            if (angularVelocity.magnitude > Rigidbody.MaxAngularVelocity)
            {
                angularVelocity = angularVelocity.normalized * Rigidbody.MaxAngularVelocity;
            }
            RigidbodyConstraints constraints = body.constraints;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0)
            {
                velocity.x = 0f;
            }
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0)
            {
                velocity.y = 0f;
            }
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0)
            {
                velocity.z = 0f;
            }
            if ((constraints & RigidbodyConstraints.FreezeRotation) != 0)
            {
                Vector3 local = Quaternion.Inverse(rotation) * angularVelocity;
                if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0)
                {
                    local.x = 0f;
                }
                if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0)
                {
                    local.y = 0f;
                }
                if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0)
                {
                    local.z = 0f;
                }
                angularVelocity = rotation * local;
            }
            body.velocity = velocity;
            body.angularVelocity = angularVelocity;
            position += velocity * deltaTime;
            float speed = angularVelocity.magnitude;
            if (speed > 1e-9f)
            {
                rotation = Quaternion.AngleAxis(speed * deltaTime * Mathf.Rad2Deg, angularVelocity / speed) * rotation;
            }
        }

        private static (int, int) KeyOf(Collider a, Collider b)
        {
            int idA = a.GetInstanceID();
            int idB = b.GetInstanceID();
            return idA < idB ? (idA, idB) : (idB, idA);
        }

        private static void UpdateContacts()
        {
            List<LiveCollider> live = new List<LiveCollider>();
            foreach (Collider collider in s_colliders)
            {
                ColliderShape shape;
                if (collider.IsLive && collider.TryGetWorldShape(out shape))
                {
                    Bounds bounds = shape.Bounds;
                    live.Add(new LiveCollider { Collider = collider, Shape = shape, Bounds = bounds, Body = collider.attachedRigidbody });
                }
            }
            live = live.OrderBy(l => l.Bounds.min.x).ToList();
            HashSet<(Transform, Transform)> joined = JoinedObjects();

            Dictionary<(int, int), Contact> current = new Dictionary<(int, int), Contact>();
            List<KeyValuePair<Contact, string>> messages = new List<KeyValuePair<Contact, string>>();
            for (int i = 0; i < live.Count; i++)
            {
                LiveCollider a = live[i];
                float reach = a.Bounds.max.x;
                for (int j = i + 1; j < live.Count && live[j].Bounds.min.x <= reach; j++)
                {
                    LiveCollider b = live[j];
                    bool isTrigger = a.Collider.isTrigger || b.Collider.isTrigger;
                    if (!Interacts(a.Body, b.Body, isTrigger) || joined.Contains((a.Collider.transform.root, b.Collider.transform.root)) || s_ignoredLayers[a.Collider.gameObject.layer, b.Collider.gameObject.layer] || !a.Bounds.Intersects(b.Bounds) || !ColliderShape.Overlaps(a.Shape, b.Shape))
                    {
                        continue;
                    }
                    (int, int) key = KeyOf(a.Collider, b.Collider);
                    Contact contact;
                    string phase = "Stay";
                    if (!s_contacts.TryGetValue(key, out contact) || contact.IsTrigger != isTrigger)
                    {
                        if (contact != null)
                        {
                            messages.Add(new KeyValuePair<Contact, string>(contact, "Exit"));
                        }
                        contact = new Contact { First = a.Collider, Second = b.Collider, IsTrigger = isTrigger };
                        phase = "Enter";
                    }
                    current[key] = contact;
                    messages.Add(new KeyValuePair<Contact, string>(contact, phase));
                }
            }
            foreach (KeyValuePair<(int, int), Contact> previous in s_contacts)
            {
                if (!current.ContainsKey(previous.Key))
                {
                    messages.Add(new KeyValuePair<Contact, string>(previous.Value, "Exit"));
                }
            }
            s_contacts = current;

            List<Action> deliveries = new List<Action>();
            foreach (KeyValuePair<Contact, string> message in messages)
            {
                Contact contact = message.Key;
                string name = (contact.IsTrigger ? "OnTrigger" : "OnCollision") + message.Value;
                bool exit = message.Value == "Exit";
                deliveries.Add(Delivery(contact.First, contact.Second, name, contact.IsTrigger, exit));
                deliveries.Add(Delivery(contact.Second, contact.First, name, contact.IsTrigger, exit));
            }
            SolveContacts();
            foreach (Action delivery in deliveries)
            {
                delivery();
            }
        }

        // As in the engine: a trigger needs a rigidbody on one side; a collision needs a body that is
        // not kinematic on one side; colliders of one rigidbody do not touch each other.
        private static bool Interacts(Rigidbody a, Rigidbody b, bool isTrigger)
        {
            if (a == null && b == null)
            {
                return false;
            }
            if (a != null && ReferenceEquals(a, b))
            {
                return false;
            }
            if (isTrigger)
            {
                return true;
            }
            return (a != null && !a.isKinematic) || (b != null && !b.isKinematic);
        }

        // The message's argument is made from the contact as it was found; the action sends it once the
        // bodies have been pushed apart, as the engine reports contacts after its solver.
        private static Action Delivery(Collider self, Collider other, string message, bool isTrigger, bool exit)
        {
            if (ReferenceEquals(self.m_gameObject, null))
            {
                return () => { };
            }
            object argument = isTrigger ? (object)other : MakeCollision(self, other, exit);
            GameObject colliderObject = self.m_gameObject;
            Rigidbody body = self.m_destroyed ? null : self.attachedRigidbody;
            return () =>
            {
                SendToScripts(colliderObject, message, argument);
                if (body != null && !ReferenceEquals(body.m_gameObject, colliderObject))
                {
                    SendToScripts(body.m_gameObject, message, argument);
                }
            };
        }

        private static void SendToScripts(GameObject target, string message, object argument)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in target.m_components.ToList())
            {
                if (component is MonoBehaviour && !component.m_destroyed)
                {
                    Messages.Send(component, message, argument);
                }
            }
        }

        private static Collision MakeCollision(Collider self, Collider other, bool exit)
        {
            Rigidbody selfBody = self.m_destroyed ? null : self.attachedRigidbody;
            Rigidbody otherBody = other.m_destroyed ? null : other.attachedRigidbody;
            Collision collision = new Collision();
            collision.m_Collider = other;
            collision.m_Rigidbody = otherBody;
            Vector3 selfVelocity = selfBody != null ? selfBody.velocity : Vector3.zero;
            Vector3 otherVelocity = otherBody != null ? otherBody.velocity : Vector3.zero;
            collision.m_RelativeVelocity = otherVelocity - selfVelocity;
            ColliderShape selfShape;
            ColliderShape otherShape;
            if (exit || !self.TryGetWorldShape(out selfShape) || !other.TryGetWorldShape(out otherShape))
            {
                return collision;
            }
            Vector3 onSelf;
            Vector3 onOther;
            ColliderShape.ClosestPoints(selfShape, otherShape, out onSelf, out onOther);
            Vector3 normal;
            float depth;
            ColliderShape.ComputePenetration(selfShape, otherShape, out normal, out depth);
            if (normal == Vector3.zero)
            {
                normal = (onSelf - onOther).sqrMagnitude > 1e-12f ? (onSelf - onOther).normalized : Vector3.up;
            }
            Vector3 point = (onSelf - onOther).sqrMagnitude > 1e-12f ? onOther + normal * otherShape.Radius : onOther;
            ContactPoint contact = new ContactPoint();
            contact.m_Point = point;
            contact.m_Normal = normal;
            collision.m_Contacts = new[] { contact };

            float inverseMass = InverseMass(selfBody) + InverseMass(otherBody);
            float closing = Vector3.Dot(otherVelocity - selfVelocity, normal);
            if (inverseMass > 0f && closing > 0f)
            {
                collision.m_Impulse = normal * (closing / inverseMass);
            }
            return collision;
        }

        // A body that is not kinematic is pushed out of a solid collider that the physics does not move
        // (one without a body, or a kinematic one that no moving body carries) along the penetration, and
        // loses its velocity into it, as on the engine's default material (no bounce, no friction). Two
        // moving bodies (a kinematic part carried by a moving body moves with it, as a jointed part
        // would), or two parts of one object (under one root), do not push each other: in the engine the
        // joints between the game's parts keep them apart, and the stand-in's objects have none.
        private static void SolveContacts()
        {
            foreach (Contact contact in s_contacts.Values)
            {
                if (contact.IsTrigger || !contact.First.IsLive || !contact.Second.IsLive || contact.First.transform.root == contact.Second.transform.root)
                {
                    continue;
                }
                bool firstMoves = Moves(contact.First.attachedRigidbody);
                if (firstMoves == Moves(contact.Second.attachedRigidbody))
                {
                    continue;
                }
                Collider moving = firstMoves ? contact.First : contact.Second;
                Collider solid = firstMoves ? contact.Second : contact.First;
                if (InverseMass(moving.attachedRigidbody) == 0f)
                {
                    continue;
                }
                ColliderShape movingShape;
                ColliderShape solidShape;
                Vector3 normal;
                float depth;
                if (moving.TryGetWorldShape(out movingShape) && solid.TryGetWorldShape(out solidShape)
                    && ColliderShape.ComputePenetration(movingShape, solidShape, out normal, out depth))
                {
                    Shift(moving.attachedRigidbody, normal, depth);
                }
            }
        }

        // Moves a body alone, as the engine's solver does: the moving bodies below it keep their world
        // poses, as in Integrate.
        private static void Shift(Rigidbody body, Vector3 normal, float depth)
        {
            List<Rigidbody> below = body.GetComponentsInChildren<Rigidbody>().Where(b => !ReferenceEquals(b, body) && !b.isKinematic).ToList();
            List<Vector3> positions = below.Select(b => b.transform.position).ToList();
            body.transform.position += normal * depth;
            for (int i = 0; i < below.Count; i++)
            {
                below[i].transform.position = positions[i];
            }
            body.velocity -= normal * Mathf.Min(Vector3.Dot(body.velocity, normal), 0f);
        }

        private static bool Moves(Rigidbody body)
        {
            for (Transform t = body == null ? null : body.transform; t != null; t = t.m_parent)
            {
                Rigidbody carrier = t.GetComponent<Rigidbody>();
                if (carrier != null && !carrier.isKinematic)
                {
                    return true;
                }
            }
            return false;
        }

        private static float InverseMass(Rigidbody body)
        {
            return body == null || body.isKinematic ? 0f : 1f / body.mass;
        }
    }
}
