// Stand-in for Unity's engine (UnityEngine): a light component holding its settings.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        [field: SerializeField]
        public float intensity { get; set; } = 1f;

        [field: SerializeField]
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        [field: SerializeField]
        public float range { get; set; } = 10f;
    }
}
