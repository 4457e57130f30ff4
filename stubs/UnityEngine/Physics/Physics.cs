// Stand-in for Unity's engine (UnityEngine): box and sphere colliders, ray and line queries over the active ones (nearest hit first), layer masks and a Rigidbody with no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        /// <summary>The transform of the collider's rigidbody, if any, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                Rigidbody body = collider.GetComponentInParent<Rigidbody>();
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        /// <summary>Every layer but 2 ("Ignore Raycast"), as in Unity.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            float length = direction.magnitude;
            if (length < 1e-7f || float.IsNaN(length) || maxDistance < 0f) return false;
            Vector3 dir = direction / length;
            foreach (Collider c in Collider.Live())
            {
                // Colliders are filtered only by their object's activeInHierarchy and layer; Unity
                // also skips colliders whose own enabled flag is off.
                if (!c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.CastRay(origin, dir, maxDistance, out float distance) && (hitInfo.collider is null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { point = origin + dir * distance, distance = distance, collider = c };
                }
            }
            return !(hitInfo.collider is null);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, out _, (end - start).magnitude, layerMask);
        }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }

        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        /// <summary>Host: names one of the project's layers.</summary>
        public static void SetLayerName(int layer, string layerName) { names[layer] = layerName; }
    }

    public class Rigidbody : Component
    {
    }

    public abstract class Collider : Component
    {
        static readonly List<Collider> all = new List<Collider>();

        protected Collider() { all.Add(this); }

        /// <summary>The colliders not destroyed.</summary>
        internal static List<Collider> Live()
        {
            all.RemoveAll(c => c == null);
            return all;
        }

        /// <summary>A ray (normalized world direction) against the shape; one that starts inside misses, as in Unity.</summary>
        internal abstract bool CastRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance);

        internal static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        internal static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool CastRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance)
        {
            distance = 0f;
            Vector3 scale = transform.lossyScale;
            if (scale.x == 0f || scale.y == 0f || scale.z == 0f) return false;
            // Slabs in the box's local space; the ray parameter stays the world distance.
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            Vector3 lo = Div(inverse * (origin - transform.position), scale) - center, ld = Div(inverse * direction, scale);
            float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, h = { Math.Abs(size.x) * 0.5f, Math.Abs(size.y) * 0.5f, Math.Abs(size.z) * 0.5f };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (Math.Abs(o[i]) > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            distance = near;
            return near >= 0f && near <= maxDistance;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override bool CastRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance)
        {
            Vector3 scale = transform.lossyScale;
            float r = Math.Abs(radius) * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            Vector3 m = origin - (transform.position + transform.rotation * Mul(center, scale));
            float b = Vector3.Dot(m, direction), c = Vector3.Dot(m, m) - r * r, disc = b * b - c;
            distance = -b - (float)Math.Sqrt(disc);
            return c > 0f && b <= 0f && disc >= 0f && distance <= maxDistance;
        }
    }
}
