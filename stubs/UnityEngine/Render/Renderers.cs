// Stand-in for Unity's engine (UnityEngine): renderers that hold materials and report visibility to the main camera; lights, particle systems and 3D text holding their settings.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;

        [SerializeField]
        Material m_SharedMaterial;

        // The copy this renderer made for itself (not copied by Instantiate, so a clone makes its own).
        [System.NonSerialized]
        Material instance;

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; }
        }

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (m_SharedMaterial != null && !ReferenceEquals(m_SharedMaterial, instance))
                {
                    instance = new Material(m_SharedMaterial);
                    instance.name = m_SharedMaterial.name + " (Instance)";
                    m_SharedMaterial = instance;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; }
        }

        /// <summary>Its position is inside the main camera's view.</summary>
        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                if (!enabled || !gameObject.activeInHierarchy || cam == null) return false;
                Vector3 v = cam.WorldToViewportPoint(transform.position);
                return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount { get { return positions.Length; } set { System.Array.Resize(ref positions, value); } }

        /// <summary>Sets the first positionCount points of the line.</summary>
        public void SetPositions(Vector3[] points) { System.Array.Copy(points, positions, System.Math.Min(points.Length, positions.Length)); }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class ParticleSystem : Component
    {
        [SerializeField]
        bool m_EmissionEnabled = true;

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        /// <summary>A view on its system: writing through a copy changes the system.</summary>
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.m_EmissionEnabled; }
                set { system.m_EmissionEnabled = value; }
            }
        }
    }

    public class TextMesh : Component
    {
        public Color color = Color.white;
    }
}
