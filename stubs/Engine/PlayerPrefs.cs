// Stand-in for Unity's engine: PlayerPrefs, kept in a text file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // key -> value; the value's type is kept (int, float or string) so a Get of another type gives the default.
        private static Dictionary<string, object> s_values;
        private static readonly object s_lock = new object();

        private static string FilePath
        {
            get
            {
                string dir = Application.persistentDataPath;
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".hero");
                }
                return Path.Combine(dir, "PlayerPrefs.txt");
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v = Get(key);
            return v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v = Get(key);
            return v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v = Get(key);
            return v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static bool HasKey(string key)
        {
            return Get(key) != null;
        }

        public static void DeleteKey(string key)
        {
            lock (s_lock)
            {
                Load();
                s_values.Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (s_lock)
            {
                s_values = new Dictionary<string, object>();
                Save();
            }
        }

        public static void Save()
        {
            lock (s_lock)
            {
                if (s_values == null)
                {
                    return;
                }
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, object> kv in s_values)
                {
                    string type = kv.Value is int ? "i" : (kv.Value is float ? "f" : "s");
                    string text = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                    sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(text)).Append('\n');
                }
                string path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
            }
        }

        private static object Get(string key)
        {
            lock (s_lock)
            {
                Load();
                object v;
                return s_values.TryGetValue(key, out v) ? v : null;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_lock)
            {
                Load();
                s_values[key] = value;
                Save();
            }
        }

        private static void Load()
        {
            if (s_values != null)
            {
                return;
            }
            s_values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]), text = Unescape(parts[2]);
                int i;
                float f;
                if (parts[0] == "i" && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    s_values[key] = i;
                }
                else if (parts[0] == "f" && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                {
                    s_values[key] = f;
                }
                else if (parts[0] == "s")
                {
                    s_values[key] = text;
                }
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
                    c = n == 't' ? '\t' : (n == 'n' ? '\n' : (n == 'r' ? '\r' : n));
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
