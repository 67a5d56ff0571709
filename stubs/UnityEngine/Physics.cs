// Stand-in for UnityEngine's physics: colliders are world-axis-aligned boxes; plain queries,
// rigidbody motion with gravity and drag, collision and trigger messages. No rotation or friction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
        public Transform transform => collider == null ? null : (rigidbody != null ? rigidbody.transform : collider.transform);
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject => collider.gameObject;
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
    }

    public class ControllerColliderHit
    {
        public CharacterController controller;
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public Vector3 moveDirection;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal abstract Vector3 Extents { get; }
        internal abstract Vector3 Center { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Size is not multiplied by the transform's scale here, unlike Unity, where a scaled
        /// object's box grows with it.
        /// </summary>
        internal override Vector3 Extents => size * 0.5f;
        internal override Vector3 Center => transform.TransformPoint(center);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        /// <summary>
        /// Gives the cube around the sphere, so a hit can land in its corners where Unity's round
        /// collider would miss; the radius is not scaled by the transform here, while Unity scales
        /// it.
        /// </summary>
        internal override Vector3 Extents => Vector3.one * radius;
        internal override Vector3 Center => transform.TransformPoint(center);
    }

    public class CharacterController : Collider
    {
        public float height = 2f;
        public float radius = 0.5f;
        public Vector3 center;
        [NonSerialized] public bool isGrounded;
        [NonSerialized] public Vector3 velocity;

        /// <summary>
        /// The capsule is an upright box here, with none of Unity's slope limit or step offset, so
        /// a ledge of any height stops it.
        /// </summary>
        internal override Vector3 Extents => new Vector3(radius, Mathf.Max(height * 0.5f, radius), radius);
        internal override Vector3 Center => transform.TransformPoint(center);

        /// <summary>
        /// Returns nothing, where Unity returns CollisionFlags; it moves along Y, then X, then Z,
        /// one axis at a time, and stops each axis at the first contact, while Unity's Move slides
        /// the capsule along what it hits.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            Vector3 start = transform.position;
            isGrounded = false;
            for (int pass = 0; pass < 3; pass++)
            {
                int axis = pass == 0 ? 1 : pass == 1 ? 0 : 2;
                Vector3 step = Vector3.zero;
                step[axis] = motion[axis];
                if (Mathf.Abs(step[axis]) < 1e-7f) continue;
                if (Physics.Sweep(this, Center, Extents, step, out float t, out Vector3 normal, out Collider other))
                {
                    transform.position += step * t + normal * Physics.Skin;
                    if (axis == 1 && step.y < 0) isGrounded = true;
                    ControllerColliderHit hit = new ControllerColliderHit
                    {
                        controller = this,
                        collider = other,
                        normal = normal,
                        point = Center - Vector3.Scale(normal, Extents),
                        moveDirection = motion.normalized
                    };
                    gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    transform.position += step;
                }
            }
            velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        [NonSerialized] public Vector3 velocity;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        /// <summary>
        /// Velocity changes at once here, with Time.deltaTime scaling Force and Acceleration, while
        /// Unity gathers forces and applies them in the next fixed physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.deltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.deltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
    }

    /// <summary>
    /// Acts as a rigid rope here: a body past the larger of the two distances is snapped back and
    /// loses its outward speed, while Unity's spring pulls with a force set by its spring and
    /// damper.
    /// </summary>
    public class SpringJoint : Component
    {
        public Rigidbody connectedBody;
        public float minDistance;
        public float maxDistance;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        internal const float Skin = 0.001f;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static HashSet<(Collider, Collider)> triggering = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, Vector3.zero, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, Vector3.zero, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The orientation is ignored and the box stays world-aligned, unlike Unity, which
            // rotates it.
            return Cast(center, halfExtents, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The sphere is swept as a cube whose side is twice the radius, unlike Unity's round
            // sweep.
            return Cast(origin, Vector3.one * radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        private static bool Cast(Vector3 origin, Vector3 extents, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = default(RaycastHit);
            if (direction == Vector3.zero) return false;
            Vector3 dir = direction.normalized;
            bool hitTriggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            float best = maxDistance;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !hitTriggers)) continue;
                if (RayBox(origin, dir, c.Center, c.Extents + extents, out float t, out Vector3 normal) && t <= best)
                {
                    best = t;
                    Vector3 p = origin + dir * t - Vector3.Scale(normal, extents);
                    hitInfo = new RaycastHit { collider = c, distance = t, normal = normal, point = p };
                }
            }
            return hitInfo.collider != null;
        }

        internal static List<Collider> Colliders()
        {
            return Engine.FindObjects<Collider>().Where(c => c.enabled).ToList();
        }

        private static Component BodyOf(Collider c)
        {
            return (Component)c.attachedRigidbody ?? c.GetComponentInParent<CharacterController>();
        }

        /// <summary>Slab test of a ray against a box; a ray that starts inside the box misses it.</summary>
        private static bool RayBox(Vector3 origin, Vector3 dir, Vector3 center, Vector3 extents, out float tEnter, out Vector3 normal)
        {
            const float eps = 1e-4f;
            tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int a = 0; a < 3; a++)
            {
                float min = center[a] - extents[a], max = center[a] + extents[a];
                if (Mathf.Abs(dir[a]) < 1e-8f)
                {
                    if (origin[a] <= min + eps || origin[a] >= max - eps) return false;
                    continue;
                }
                float t1 = (min - origin[a]) / dir[a], t2 = (max - origin[a]) / dir[a];
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    normal = Vector3.zero;
                    normal[a] = dir[a] > 0 ? -1f : 1f;
                }
                tExit = Mathf.Min(tExit, t2);
            }
            if (tExit < tEnter || tEnter < -eps * 10f) return false;
            tEnter = Mathf.Max(0f, tEnter);
            return true;
        }

        internal static bool Sweep(Component self, Vector3 center, Vector3 extents, Vector3 motion, out float t, out Vector3 normal, out Collider other)
        {
            t = 1f;
            normal = Vector3.zero;
            other = null;
            float length = motion.magnitude;
            foreach (Collider c in Colliders())
            {
                if (c.isTrigger || BodyOf(c) == self) continue;
                if (RayBox(center, motion / length, c.Center, c.Extents + extents, out float hitT, out Vector3 n) && hitT / length < t)
                {
                    t = hitT / length;
                    normal = n;
                    other = c;
                }
            }
            return other != null;
        }

        internal static void Reset()
        {
            touching.Clear();
            triggering.Clear();
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Engine.FindObjects<Rigidbody>().ToList())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                Move(rb, rb.velocity * dt);
                SpringJoint joint = rb.GetComponent<SpringJoint>();
                if (joint != null && joint.connectedBody != null)
                {
                    Vector3 offset = rb.position - joint.connectedBody.position;
                    float limit = Mathf.Max(joint.minDistance, joint.maxDistance);
                    if (offset.magnitude > limit)
                    {
                        rb.position = joint.connectedBody.position + offset.normalized * limit;
                        float outward = Vector3.Dot(rb.velocity, offset.normalized);
                        if (outward > 0) rb.velocity -= offset.normalized * outward;
                    }
                }
            }
            touching.RemoveWhere(p => !p.Item1 || !p.Item2 || !Overlap(p.Item1, p.Item2, Skin * 3f));

            List<Collider> colliders = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in colliders.Where(c => c.isTrigger))
            {
                foreach (Collider b in colliders)
                {
                    if (a == b || (b.isTrigger && now.Contains((b, a)))) continue;
                    Component bodyA = BodyOf(a), bodyB = BodyOf(b);
                    if (bodyA == bodyB || (bodyA == null && bodyB == null) || !Overlap(a, b, 0f)) continue;
                    now.Add((a, b));
                }
            }
            foreach ((Collider, Collider) pair in now)
                SendPair(pair.Item1, pair.Item2, triggering.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", null);
            foreach ((Collider, Collider) pair in triggering.Where(p => !now.Contains(p) && p.Item1 && p.Item2).ToList())
                SendPair(pair.Item1, pair.Item2, "OnTriggerExit", null);
            triggering = now;
        }

        private static void Move(Rigidbody rb, Vector3 motion)
        {
            if (motion == Vector3.zero) return;
            float best = 1f;
            Vector3 normal = Vector3.zero;
            Collider mine = null, hit = null;
            List<Collider> colliders = Colliders();
            foreach (Collider own in rb.GetComponentsInChildren<Collider>().Where(c => c.enabled && !c.isTrigger && c.attachedRigidbody == rb))
            {
                // A body that starts inside a collider is pushed out the shortest way and touches it.
                Collider inside = colliders.FirstOrDefault(c => !c.isTrigger && BodyOf(c) != rb && Overlap(own, c, -Skin));
                if (inside != null)
                {
                    Vector3 d = own.Center - inside.Center, depth = own.Extents + inside.Extents - new Vector3(Mathf.Abs(d.x), Mathf.Abs(d.y), Mathf.Abs(d.z));
                    int axis = depth.x < depth.y ? (depth.x < depth.z ? 0 : 2) : (depth.y < depth.z ? 1 : 2);
                    normal = Vector3.zero;
                    normal[axis] = d[axis] < 0f ? -1f : 1f;
                    rb.position += normal * (depth[axis] + Skin);
                    Touch(rb, own, inside, normal);
                    return;
                }
                if (Sweep(rb, own.Center, own.Extents, motion, out float t, out Vector3 n, out Collider other) && t < best)
                {
                    best = t;
                    normal = n;
                    mine = own;
                    hit = other;
                }
            }
            if (hit == null)
            {
                rb.position += motion;
                return;
            }
            rb.position += motion * best + normal * Skin;
            Touch(rb, mine, hit, normal);
        }

        private static void Touch(Rigidbody rb, Collider mine, Collider hit, Vector3 normal)
        {
            rb.velocity -= normal * Vector3.Dot(rb.velocity, normal);
            // Only OnCollisionEnter is ever sent; pairs that come apart leave touching without a
            // message, while Unity also sends OnCollisionStay and OnCollisionExit.
            if (!touching.Add((mine, hit))) return;
            Vector3 point = mine.Center - Vector3.Scale(normal, mine.Extents);
            SendPair(mine, hit, "OnCollisionEnter", new Collision[]
            {
                new Collision { collider = hit, contacts = new[] { new ContactPoint { point = point, normal = normal } } },
                new Collision { collider = mine, contacts = new[] { new ContactPoint { point = point, normal = -normal } } }
            });
        }

        private static bool Overlap(Collider a, Collider b, float margin)
        {
            Vector3 d = a.Center - b.Center, e = a.Extents + b.Extents;
            return Mathf.Abs(d.x) < e.x + margin && Mathf.Abs(d.y) < e.y + margin && Mathf.Abs(d.z) < e.z + margin;
        }

        private static void SendPair(Collider a, Collider b, string message, Collision[] collisions)
        {
            Send(a, message, collisions == null ? (object)b : collisions[0]);
            Send(b, message, collisions == null ? (object)a : collisions[1]);
        }

        private static void Send(Collider c, string message, object argument)
        {
            if (!c) return;
            c.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            Component body = BodyOf(c);
            if (body != null && body.gameObject != c.gameObject)
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
        }
    }
}
