// Stand-in for Unity's engine (UnityEngine): Transform and RectTransform, the hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Transform m_Parent;
        /// <summary>
        /// Looping over a Transform with foreach walks a copy of this list, so children added,
        /// moved or removed during the loop don't change which children it visits. In Unity the
        /// loop reads the live children by index, so such changes do affect it.
        /// </summary>
        internal readonly List<Transform> m_Children = new List<Transform>();

        protected Transform()
        {
        }

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = Quaternion.Normalize(value);
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? Quaternion.Normalize(value) : Quaternion.Normalize(Quaternion.Inverse(m_Parent.rotation) * Quaternion.Normalize(value));
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>World scale: the local scales multiplied componentwise up the hierarchy.</summary>
        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            p = localPosition + m_LocalRotation * Vector3.Scale(localScale, p);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 p) =>
            Divide(Quaternion.Inverse(m_LocalRotation) * ((m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - localPosition), localScale);

        static Vector3 Divide(Vector3 v, Vector3 s) => new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);

        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : rotation * translation;

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude >= 1E-12f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>Moves this under p (null: to the root). With worldPositionStays the world pose is kept.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent || m_Destroyed)
            {
                return;
            }
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            m_Parent?.m_Children.RemoveAll(t => ReferenceEquals(t, this));
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = Divide(worldScale, p != null ? p.lossyScale : Vector3.one);
            }
            EngineHost.SyncHierarchy(m_GameObject);
        }

        /// <summary>
        /// An index out of range throws List's ArgumentOutOfRangeException in this stub, unlike
        /// Unity, which throws a UnityException saying the Transform child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];

        /// <summary>The children as they are when the enumeration starts.</summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
    }

    /// <summary>The Transform of UI objects (a [RequireComponent(typeof(RectTransform))] component puts it in place of the plain one).</summary>
    public sealed class RectTransform : Transform
    {
        RectTransform()
        {
        }
    }
}
