// Stand-in for Unity's engine (UnityEngine): PlayerPrefs, kept in memory and written by Save to a text file beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private struct Entry
        {
            public char kind;
            public string value;
        }

        private static readonly Dictionary<string, Entry> s_Entries = new Dictionary<string, Entry>();
        private static bool s_Loaded;
        private static string s_FilePath;

        /// <summary>The file: "playerprefs.txt" beside the program unless the host points it elsewhere.
        /// One key a line: kind (i, f or s), key and value separated by tabs.</summary>
        public static string FilePath
        {
            get { return s_FilePath ?? Path.Combine(AppContext.BaseDirectory, "playerprefs.txt"); }
            set
            {
                s_FilePath = value;
                s_Loaded = false;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            Entry e;
            int result;
            if (TryGet(key, 'i', out e) && int.TryParse(e.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            Entry e;
            float result;
            if (TryGet(key, 'f', out e) && float.TryParse(e.value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value ?? string.Empty);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            Entry e;
            return TryGet(key, 's', out e) ? e.value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            EnsureLoaded();
            return key != null && s_Entries.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            EnsureLoaded();
            if (key != null)
            {
                s_Entries.Remove(key);
            }
        }

        public static void DeleteAll()
        {
            EnsureLoaded();
            s_Entries.Clear();
        }

        /// <summary>Writes every key to FilePath.</summary>
        public static void Save()
        {
            EnsureLoaded();
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, Entry> pair in s_Entries)
            {
                sb.Append(pair.Value.kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.value)).Append('\n');
            }
            try
            {
                string directory = Path.GetDirectoryName(FilePath);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.WriteAllText(FilePath, sb.ToString());
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefs: could not write " + FilePath + ": " + e.Message);
            }
        }

        private static void Set(string key, char kind, string value)
        {
            if (key == null)
            {
                return;
            }
            EnsureLoaded();
            s_Entries[key] = new Entry { kind = kind, value = value };
        }

        private static bool TryGet(string key, char kind, out Entry entry)
        {
            EnsureLoaded();
            if (key != null && s_Entries.TryGetValue(key, out entry) && entry.kind == kind)
            {
                return true;
            }
            entry = default(Entry);
            return false;
        }

        private static void EnsureLoaded()
        {
            if (s_Loaded)
            {
                return;
            }
            s_Loaded = true;
            s_Entries.Clear();
            try
            {
                if (!File.Exists(FilePath))
                {
                    return;
                }
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length != 3 || parts[0].Length != 1)
                    {
                        continue;
                    }
                    s_Entries[Unescape(parts[1])] = new Entry { kind = parts[0][0], value = Unescape(parts[2]) };
                }
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    switch (n)
                    {
                        case 't': sb.Append('\t'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        default: sb.Append(n); break;
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
