// Stand-in for Unity's engine (UnityEngine): Resources.Load over the Resources folder under dataPath, and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] m_Bytes = new byte[0];

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        private static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        // Each file loaded, with its write time: a file written again since is read again.
        private static readonly Dictionary<string, KeyValuePair<DateTime, Object>> s_Loaded = new Dictionary<string, KeyValuePair<DateTime, Object>>();

        /// <summary>Host side: Load(path) returns this object (a prefab built in code).</summary>
        public static void Register(string path, Object asset)
        {
            s_Registered[Normalize(path)] = asset;
        }

        /// <summary>A registered object, else Resources/&lt;path&gt;.&lt;ext&gt; under Application.dataPath:
        /// text files become a TextAsset, a .mat placeholder a blank Material. Null when missing.</summary>
        public static Object Load(string path)
        {
            if (path == null)
            {
                return null;
            }
            string key = Normalize(path);
            Object found;
            if (s_Registered.TryGetValue(key, out found) && found)
            {
                return found;
            }
            string file = FindFile(key);
            if (file == null)
            {
                return null;
            }
            DateTime written = File.GetLastWriteTimeUtc(file);
            KeyValuePair<DateTime, Object> loaded;
            if (s_Loaded.TryGetValue(key, out loaded) && loaded.Key == written && loaded.Value)
            {
                return loaded.Value;
            }
            found = LoadFile(file, Path.GetFileName(key));
            s_Loaded[key] = new KeyValuePair<DateTime, Object>(written, found);
            return found;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object found = Load(path);
            T asT = found as T;
            if (asT != null)
            {
                return asT;
            }
            GameObject go = found as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(typeof(T)))
            {
                return go.GetComponent<T>();
            }
            return null;
        }

        /// <summary>The text file or .mat placeholder of that path, or null.</summary>
        private static string FindFile(string key)
        {
            string basePath = Path.Combine(Application.dataPath, "Resources", key.Replace('/', Path.DirectorySeparatorChar));
            foreach (string ext in s_TextExtensions)
            {
                if (File.Exists(basePath + ext))
                {
                    return basePath + ext;
                }
            }
            return File.Exists(basePath + ".mat") ? basePath + ".mat" : null;
        }

        private static Object LoadFile(string file, string name)
        {
            if (!file.EndsWith(".mat"))
            {
                return new TextAsset(name, File.ReadAllBytes(file));
            }
            Material material = new Material((Shader)null);
            material.name = name;
            return material;
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', '/').Trim('/');
        }

        internal static void ResetState()
        {
            s_Registered.Clear();
            s_Loaded.Clear();
        }
    }
}
