// Stand-in for Unity's engine (UnityEngine): renderer components that hold materials and report visibility to the main camera.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [field: SerializeField]
        public bool enabled { get; set; } = true;

        [SerializeField]
        Material m_SharedMaterial;

        // The copy this renderer made for itself (not serialized, so a clone makes its own).
        [System.NonSerialized]
        Material instance;

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; }
        }

        // The renderer's own copy of its material, made on first use.
        public Material material
        {
            get
            {
                if (m_SharedMaterial == null)
                {
                    return null;
                }
                if (!ReferenceEquals(m_SharedMaterial, instance))
                {
                    instance = new Material(m_SharedMaterial);
                    instance.name = m_SharedMaterial.name + " (Instance)";
                    m_SharedMaterial = instance;
                }
                return instance;
            }
            set { m_SharedMaterial = value; }
        }

        // Its position is inside the main camera's view.
        public bool isVisible
        {
            get
            {
                if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Camera cam = Camera.main;
                if (cam == null)
                {
                    return false;
                }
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
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField]
        public Sprite sprite { get; set; }

        [field: SerializeField]
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class MeshFilter : Component
    {
        [field: SerializeField]
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }
}
