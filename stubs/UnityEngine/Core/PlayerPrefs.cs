// Stand-in for Unity's engine (UnityEngine): PlayerPrefs, kept in memory and written by Save to a text file beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, (char kind, string value)> s_Entries = new Dictionary<string, (char, string)>();
        static bool s_Loaded;
        static string s_FilePath;

        /// <summary>"playerprefs.txt" beside the program unless the host points it elsewhere.
        /// One key a line: kind (i, f or s), key and value separated by tabs.</summary>
        public static string FilePath
        {
            get => s_FilePath ?? Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
            // Setting a path drops entries not yet saved, because the next access reloads them
            // from the new file.
            set
            {
                s_FilePath = value;
                s_Loaded = false;
            }
        }

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));

        public static int GetInt(string key, int defaultValue = 0) =>
            int.TryParse(Get(key, 'i'), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;

        public static void SetString(string key, string value) => Set(key, 's', value);

        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

        /// <summary>
        /// Only this call writes the file, so values not saved are lost when the process ends;
        /// Unity also writes pending prefs when the application quits.
        /// </summary>
        public static void Save()
        {
            Load();
            File.WriteAllLines(FilePath, s_Entries.Select(e => e.Value.kind + "\t" + Escape(e.Key) + "\t" + Escape(e.Value.value)));
        }

        static void Set(string key, char kind, string value)
        {
            Load();
            s_Entries[key] = (kind, value);
        }

        static string Get(string key, char kind)
        {
            Load();
            return s_Entries.TryGetValue(key, out var entry) && entry.kind == kind ? entry.value : null;
        }

        static void Load()
        {
            if (s_Loaded)
            {
                return;
            }
            s_Loaded = true;
            s_Entries.Clear();
            if (File.Exists(FilePath))
            {
                foreach (string[] parts in File.ReadAllLines(FilePath).Select(line => line.Split('\t')).Where(p => p.Length == 3 && p[0].Length == 1))
                {
                    s_Entries[Regex.Unescape(parts[1])] = (parts[0][0], Regex.Unescape(parts[2]));
                }
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
    }
}
