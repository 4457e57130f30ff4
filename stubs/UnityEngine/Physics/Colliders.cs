// Stand-in for Unity's engine (UnityEngine): box and sphere colliders that Physics' ray queries test against.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        // Every collider ever made; destroyed ones are dropped when the list is walked.
        static readonly List<Collider> all = new List<Collider>();

        [field: SerializeField]
        public bool enabled { get; set; } = true;

        public Collider()
        {
            all.Add(this);
        }

        // Whether queries see it: enabled, on an active object.
        internal bool Queryable
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        // The live colliders, dropping destroyed ones from the list.
        internal static List<Collider> Live()
        {
            all.RemoveAll(c => c == null);
            return all;
        }

        // The Rigidbody on this object or its nearest parent, as Unity's attachedRigidbody.
        internal Rigidbody FindRigidbody()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody rb = t.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    return rb;
                }
            }
            return null;
        }

        // Ray (normalized world direction) against this collider's shape. A ray that starts
        // inside the shape does not hit it, as in Unity.
        internal virtual bool CastRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        internal static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        internal static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; } = new Vector3(0f, 0f, 0f);

        [field: SerializeField]
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override bool CastRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            if (scale.x == 0f || scale.y == 0f || scale.z == 0f)
            {
                return false;
            }

            // Into the box's local space; the ray parameter stays the world distance.
            Quaternion inverse = Quaternion.Inverse(t.rotation);
            Vector3 lo = Div(inverse * (origin - t.position), scale) - center;
            Vector3 ld = Div(inverse * direction, scale);
            float[] o = { lo.x, lo.y, lo.z };
            float[] d = { ld.x, ld.y, ld.z };
            float[] h = { Math.Abs(size.x) * 0.5f, Math.Abs(size.y) * 0.5f, Math.Abs(size.z) * 0.5f };

            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            int axis = -1;
            float side = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < -h[i] || o[i] > h[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i];
                float t2 = (h[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    s = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    axis = i;
                    side = s;
                }
                if (t2 < tFar)
                {
                    tFar = t2;
                }
                if (tNear > tFar)
                {
                    return false;
                }
            }
            if (axis < 0 || tNear < 0f || tNear > maxDistance)
            {
                return false;
            }

            Vector3 localNormal = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
            normal = (t.rotation * Div(localNormal, scale)).normalized;
            distance = tNear;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField]
        public Vector3 center { get; set; } = new Vector3(0f, 0f, 0f);

        [field: SerializeField]
        public float radius { get; set; } = 0.5f;

        internal override bool CastRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            float largest = Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            float r = Math.Abs(radius) * largest;
            Vector3 c = t.position + t.rotation * Mul(center, scale);

            Vector3 m = origin - c;
            float b = Vector3.Dot(m, direction);
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f)
            {
                return false; // starts inside
            }
            if (b > 0f)
            {
                return false; // points away
            }
            float disc = b * b - cc;
            if (disc < 0f)
            {
                return false;
            }
            float hit = -b - (float)Math.Sqrt(disc);
            if (hit < 0f || hit > maxDistance)
            {
                return false;
            }
            distance = hit;
            normal = (origin + direction * hit - c).normalized;
            return true;
        }
    }
}
