// Stand-in for the Unity engine's physics: ray casts against sphere and box colliders with layer
// masks, and a plain rigid body step (gravity, forces, impulses, kinematic bodies, position
// constraints; a body held by a ConfigurableJoint stays put; a moving body stops on the first solid
// collider in its way). No rotation is simulated. Written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material = new PhysicMaterial();

        /// <summary>Distance along the ray to the surface, or -1.</summary>
        internal abstract float Intersect(Vector3 origin, Vector3 dir, out Vector3 normal);
        internal abstract float Extent { get; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
        internal override float Extent { get { return WorldRadius; } }

        internal override float Intersect(Vector3 origin, Vector3 dir, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 c = transform.TransformPoint(center);
            double r2 = (double)WorldRadius * WorldRadius;
            double ox = c.x - origin.x, oy = c.y - origin.y, oz = c.z - origin.z;
            double len = Math.Sqrt((double)dir.x * dir.x + (double)dir.y * dir.y + (double)dir.z * dir.z);
            double dx = dir.x / len, dy = dir.y / len, dz = dir.z / len;
            // In double precision from the centre's distance to the ray, so that a ray passing just
            // outside a far sphere does not count as a hit.
            double along = ox * dx + oy * dy + oz * dz;
            double px = ox - along * dx, py = oy - along * dy, pz = oz - along * dz;
            double perp2 = px * px + py * py + pz * pz;
            // As in the engine, a ray that starts inside a collider does not hit it.
            if (ox * ox + oy * oy + oz * oz <= r2 || perp2 > r2) return -1f;
            float t = (float)(along - Math.Sqrt(r2 - perp2));
            if (t < 0f) return -1f;
            normal = (origin + dir * t - c).normalized;
            return t;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override float Extent
        {
            get { Vector3 s = Vector3.Scale(size, transform.lossyScale); return Math.Min(Math.Abs(s.x), Math.Min(Math.Abs(s.y), Math.Abs(s.z))) / 2f; }
        }

        internal override float Intersect(Vector3 origin, Vector3 dir, out Vector3 normal)
        {
            normal = Vector3.zero;
            Quaternion rot = transform.rotation;
            Quaternion inv = Quaternion.Inverse(rot);
            Vector3 half = Vector3.Scale(size, transform.lossyScale) / 2f;
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            Vector3 o = inv * (origin - transform.TransformPoint(center));
            Vector3 d = inv * dir;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : (i == 1 ? o.y : o.z);
                float di = i == 0 ? d.x : (i == 1 ? d.y : d.z);
                float hi = i == 0 ? half.x : (i == 1 ? half.y : half.z);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < -hi || oi > hi) return -1f;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return -1f;
            }
            if (tMax < 0f) return -1f;
            if (tMin < 0f) return -1f;
            Vector3 n = axis == 0 ? new Vector3(sign, 0, 0) : (axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign));
            normal = rot * n;
            return tMin;
        }
    }

    public class ConfigurableJoint : Component { }

    public class Rigidbody : Component
    {
        [NonSerialized] Vector3 mVelocity;
        /// <summary>
        /// angularVelocity, angularDrag, interpolation and collisionDetectionMode are stored but
        /// never read by this stub, unlike Unity, where they drive rotation, smoothing and the
        /// choice of collision sweep.
        /// </summary>
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
        [NonSerialized] Vector3 mForce;

        /// <summary>As in the engine, a kinematic body keeps no velocity of its own: setting one
        /// does not move it, and it reads zero.</summary>
        public Vector3 velocity
        {
            get { return isKinematic ? Vector3.zero : mVelocity; }
            set { if (!isKinematic) mVelocity = value; }
        }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: mForce += f / mass; break;
                case ForceMode.Acceleration: mForce += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }
        /// <summary>
        /// The pos argument is ignored, so the force never adds torque, unlike Unity, which also
        /// applies torque when pos is off the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 f, Vector3 pos, ForceMode mode = ForceMode.Force) { AddForce(f, mode); }

        internal void ClearForce()
        {
            mForce = Vector3.zero;
            if (isKinematic) mVelocity = Vector3.zero;
        }

        /// <summary>
        /// Any ConfigurableJoint holds its body in place here, whatever its settings, unlike Unity,
        /// where the joint restricts only the axes it locks and leaves free axes moving.
        /// </summary>
        internal bool Held { get { return isKinematic || GetComponent<ConfigurableJoint>() != null; } }

        internal void Integrate(float dt, Vector3 start)
        {
            Vector3 accel = mForce + (useGravity ? Physics.gravity : Vector3.zero);
            mForce = Vector3.zero;
            mVelocity += accel * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) mVelocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) mVelocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) mVelocity.z = 0f;
            Vector3 step = mVelocity * dt;
            float dist = step.magnitude;
            if (dist < 1e-6f) { position = start; return; }
            Vector3 dir = step / dist;
            Collider own = GetComponent<Collider>();
            float extent = own != null ? own.Extent : 0f;
            RaycastHit hit;
            // Only a ray from the body's position along its motion is cast, lengthened by its own
            // collider's Extent, so an obstacle that misses that line is passed through, unlike
            // Unity, which tests the whole collider shape.
            if (Physics.Cast(start, dir, dist + extent, -1, transform.root, out hit))
            {
                position = start + dir * Math.Max(0f, hit.distance - extent);
                // On a hit the whole velocity is zeroed, so the body neither bounces nor slides
                // along the surface, unlike Unity, whose contact solver removes only the motion
                // into the surface, subject to friction and bounciness.
                mVelocity = Vector3.zero;
                return;
            }
            position = start + step;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public const int DefaultRaycastLayers = -5;

        static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in EngineLoop.AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Collider && ((Collider)c).enabled && !c.destroyed) list.Add((Collider)c);
            }
            return list;
        }

        static List<RaycastHit> Hits(Vector3 origin, Vector3 dir, float maxDistance, int layerMask, Transform ignoreRoot, bool solidOnly)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            dir = dir.normalized;
            if (dir == Vector3.zero) return hits;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (solidOnly && c.isTrigger) continue;
                if (ignoreRoot != null && AttachedBodyRoot(c) == ignoreRoot) continue;
                Vector3 n;
                float d = c.Intersect(origin, dir, out n);
                if (d < 0f || d > maxDistance) continue;
                hits.Add(new RaycastHit { point = origin + dir * d, normal = n, distance = d, collider = c });
            }
            return hits;
        }

        /// <summary>The root of the body a collider moves with, or null for a static collider.</summary>
        static Transform AttachedBodyRoot(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody>() != null) return t.root;
            return null;
        }

        static bool Nearest(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (hits.Count == 0) return false;
            hit = hits[0];
            foreach (RaycastHit h in hits) if (h.distance < hit.distance) hit = h;
            return true;
        }

        internal static bool Cast(Vector3 origin, Vector3 dir, float maxDistance, int layerMask, Transform ignoreRoot, out RaycastHit hit)
        {
            return Nearest(Hits(origin, dir, maxDistance, layerMask, ignoreRoot, true), out hit);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Hits(origin, direction, maxDistance, layerMask, null, false), out hit);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Hits(origin, direction, maxDistance, layerMask, null, false).ToArray();
        }

        /// <summary>One fixed step: every free body moves, parents before children, each from the
        /// world position it had before the step.</summary>
        internal static void Step(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject go in EngineLoop.AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb == null) continue;
                if (rb.Held) rb.ClearForce(); else bodies.Add(rb);
            }
            List<Vector3> starts = new List<Vector3>();
            foreach (Rigidbody rb in bodies) starts.Add(rb.position);
            for (int i = 0; i < bodies.Count; i++) bodies[i].Integrate(dt, starts[i]);
        }
    }
}
