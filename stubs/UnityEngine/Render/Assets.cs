// Stand-in for Unity's engine (UnityEngine): materials, shaders, meshes, textures and sprites as plain data.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
            // Unity's usual shaders start with a white main colour.
            colors["_Color"] = new Color(1f, 1f, 1f, 1f);
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, Color> pair in source.colors)
            {
                colors[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, float> pair in source.floats)
            {
                floats[pair.Key] = pair.Value;
            }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        // Unset colours read as (0, 0, 0, 0), as a property the shader lacks does in Unity.
        public Color GetColor(string name)
        {
            Color value;
            return colors.TryGetValue(name, out value) ? value : default(Color);
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        // Ints are kept as floats, as Unity does.
        public void SetInt(string name, int value)
        {
            floats[name] = value;
        }

        public int GetInt(string name)
        {
            return (int)GetFloat(name);
        }

        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        // A shader of that name (the same one for the same name).
        public static Shader Find(string name)
        {
            Shader shader;
            if (!found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                found[name] = shader;
            }
            return shader;
        }
    }

    public class Mesh : Object
    {
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
    }
}
