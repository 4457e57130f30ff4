// Stand-in for Unity's engine (UnityEngine): Ray, Plane and the Space enum.
namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct Plane
    {
        readonly Vector3 m_Normal;
        readonly float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        /// <summary>Distance along the ray to the plane; false when parallel or behind the origin.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            enter = Mathf.Approximately(vdot, 0f) ? 0f : (-Vector3.Dot(ray.origin, m_Normal) - m_Distance) / vdot;
            return enter > 0f;
        }
    }
}
