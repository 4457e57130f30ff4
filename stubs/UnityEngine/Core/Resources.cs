// Stand-in for Unity's engine (UnityEngine): Resources.Load over the Resources folder under dataPath, and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(string name, string text)
        {
            this.name = name;
            this.text = text;
        }

        public string text { get; }

        public override string ToString() => text;
    }

    public static class Resources
    {
        // Each file loaded, with its write time: a file written again since is read again.
        internal static readonly Dictionary<string, (DateTime written, Object asset)> s_Loaded = new Dictionary<string, (DateTime, Object)>();

        /// <summary>Resources/&lt;path&gt;.txt, .json or .mat under Application.dataPath: text files become
        /// a TextAsset, a .mat placeholder a blank Material. Null when missing.</summary>
        public static Object Load(string path)
        {
            string key = path.Replace('\\', '/').Trim('/'), name = Path.GetFileName(key);
            string file = new[] { ".txt", ".json", ".mat" }.Select(ext => Path.Combine(Application.dataPath, "Resources", key) + ext).FirstOrDefault(File.Exists);
            if (file == null)
            {
                return null;
            }
            DateTime written = File.GetLastWriteTimeUtc(file);
            if (!s_Loaded.TryGetValue(key, out var loaded) || loaded.written != written)
            {
                loaded = (written, file.EndsWith(".mat") ? new Material((Shader)null) { name = name } : new TextAsset(name, File.ReadAllText(file)));
                s_Loaded[key] = loaded;
            }
            return loaded.asset;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
