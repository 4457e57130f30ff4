// Stand-in for Unity's engine (UnityEngine, UnityEngine.Rendering): materials, shaders, meshes and sprites as plain data; GL and Gizmos draw nothing, GL counts the vertices sent.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the colours, floats and ints set on it; an unset colour reads as (0, 0, 0, 0).</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader) { name = ""; }

        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, object> pair in source.values) values[pair.Key] = pair.Value;
        }

        public void SetColor(string name, Color value) { values[name] = value; }

        public Color GetColor(string name) { return values.TryGetValue(name, out object value) && value is Color c ? c : default(Color); }

        public void SetFloat(string name, float value) { values[name] = value; }

        public void SetInt(string name, int value) { values[name] = (float)value; }

        public void SetPass(int pass) { }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
    }

    public static class GL
    {
        public const int QUADS = 7;

        /// <summary>Host: vertices sent since the program started.</summary>
        public static int VertexCount;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Color(Color c) { }
        public static void TexCoord(Vector3 v) { }
        public static void Vertex(Vector3 v) { VertexCount++; }
        public static void Vertex3(float x, float y, float z) { VertexCount++; }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }

    public enum CullMode { Off = 0 }
}
