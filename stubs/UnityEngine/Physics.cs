// Stand-in for Unity's physics, written for this project: every collider is an axis-aligned box in world space.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Gives each collider a world-space box from its transform and local size, and answers
    /// overlap, sphere and ray queries by testing every enabled collider on an active object whose
    /// layer is in the mask. Unlike Unity's CollisionFlags, this enum has no Sides or Above values.
    /// </summary>
    public enum CollisionFlags { None = 0, Below = 4 }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalSize { get; }

        internal Vector3 Min => Center - Extents;
        internal Vector3 Max => Center + Extents;
        internal Vector3 Center => transform.TransformPoint(LocalCenter);

        internal Vector3 Extents
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, LocalSize);
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
            }
        }

        internal bool Overlaps(Collider other) =>
            Min.x <= other.Max.x && Max.x >= other.Min.x &&
            Min.y <= other.Max.y && Max.y >= other.Min.y &&
            Min.z <= other.Max.z && Max.z >= other.Min.z;

        internal float SquaredDistanceTo(Vector3 p)
        {
            float dx = Math.Max(Math.Max(Min.x - p.x, 0), p.x - Max.x);
            float dy = Math.Max(Math.Max(Min.y - p.y, 0), p.y - Max.y);
            float dz = Math.Max(Math.Max(Min.z - p.z, 0), p.z - Max.z);
            return dx * dx + dy * dy + dz * dz;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public float stepOffset = 0.3f;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);

        // Moves by the motion; a move down stops on top of a solid collider.
        public CollisionFlags Move(Vector3 motion)
        {
            // Unlike Unity's CharacterController, sideways and upward motion pass through
            // colliders and stepOffset is never read, so only a downward move can be stopped.
            transform.position += new Vector3(motion.x, 0, motion.z);
            if (motion.y >= 0)
            {
                transform.position += new Vector3(0, motion.y, 0);
                return CollisionFlags.None;
            }
            float bottom = Min.y, fall = -motion.y;
            foreach (Collider c in Physics.Enabled(~0))
            {
                if (c.isTrigger || c == this) continue;
                bool under = Min.x < c.Max.x && Max.x > c.Min.x && Min.z < c.Max.z && Max.z > c.Min.z;
                if (under && c.Max.y <= bottom + 1e-4f && bottom - c.Max.y < fall) fall = Math.Max(0, bottom - c.Max.y);
            }
            transform.position += new Vector3(0, -fall, 0);
            return fall < -motion.y ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Physics
    {
        internal static List<Collider> Enabled(int layerMask)
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.Objects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                    if (c is Collider col && col.enabled && !col.destroyed) list.Add(col);
            }
            return list;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            OverlapSphere(position, radius, layerMask).Length > 0;

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Enabled(layerMask).FindAll(c => c.SquaredDistanceTo(position) <= radius * radius).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);

        // The sphere is swept as a ray against each box grown by the radius.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = float.MaxValue;
            foreach (Collider c in Enabled(layerMask))
            {
                Vector3 grow = new Vector3(radius, radius, radius);
                if (!Slab(origin, d, c.Min - grow, c.Max + grow, out float t, out Vector3 normal) || t > maxDistance || t >= best)
                    continue;
                best = t;
                hitInfo = new RaycastHit { collider = c, point = origin + d * t, normal = normal };
            }
            return hitInfo.collider != null;
        }

        // Entry distance of a ray into a box; a ray starting inside hits nothing, as in Unity.
        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter, out Vector3 normal)
        {
            enter = float.MinValue;
            float exit = float.MaxValue;
            normal = Vector3.zero;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (Math.Min(t1, t2) > enter)
                {
                    enter = Math.Min(t1, t2);
                    var n = new float[3];
                    n[i] = ds[i] > 0 ? -1 : 1;
                    normal = new Vector3(n[0], n[1], n[2]);
                }
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter >= 0 && enter <= exit;
        }
    }
}
