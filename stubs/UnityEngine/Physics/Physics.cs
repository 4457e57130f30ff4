// Stand-in for Unity's engine (UnityEngine): ray and line queries over the active colliders, nearest hit first.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        Vector3 m_Point;
        Vector3 m_Normal;
        float m_Distance;
        Collider m_Collider;
        Rigidbody m_Rigidbody;

        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider, Rigidbody rigidbody)
        {
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
            m_Collider = collider;
            m_Rigidbody = rigidbody;
        }

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }

        // The rigidbody's transform when the collider belongs to one, else the collider's.
        public Transform transform
        {
            get
            {
                if (m_Rigidbody != null)
                {
                    return m_Rigidbody.transform;
                }
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        // Every layer but 2 ("Ignore Raycast"), as in Unity.
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Cast(origin, direction, maxDistance, layerMask, out hit);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            Vector3 delta = end - start;
            return Cast(start, delta, delta.magnitude, layerMask, out hitInfo);
        }

        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            float length = direction.magnitude;
            if (length < 1e-7f || float.IsNaN(length) || maxDistance < 0f)
            {
                return false;
            }
            Vector3 dir = direction / length;

            bool found = false;
            float best = 0f;
            List<Collider> colliders = Collider.Live();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider c = colliders[i];
                if (!c.Queryable || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float distance;
                Vector3 normal;
                if (c.CastRay(origin, dir, maxDistance, out distance, out normal) && (!found || distance < best))
                {
                    found = true;
                    best = distance;
                    hitInfo = new RaycastHit(origin + dir * distance, normal, distance, c, c.FindRigidbody());
                }
            }
            return found;
        }
    }
}
