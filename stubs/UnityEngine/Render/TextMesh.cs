// Stand-in for Unity's engine (UnityEngine): 3D text as plain data.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        [field: SerializeField]
        public string text { get; set; } = "";

        [field: SerializeField]
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }
}
