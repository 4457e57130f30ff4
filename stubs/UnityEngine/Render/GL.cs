// Stand-in for Unity's engine (UnityEngine): immediate-mode drawing and gizmos as no-ops; GL counts the vertices sent.
namespace UnityEngine
{
    public static class GL
    {
        public const int QUADS = 7;

        // Vertices sent since the program started, so a test can see that something was drawn.
        public static int VertexCount;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Color(Color c) { }
        public static void TexCoord(Vector3 v) { }

        public static void Vertex(Vector3 v)
        {
            VertexCount++;
        }

        public static void Vertex3(float x, float y, float z)
        {
            VertexCount++;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
