// Stand-in of Unity's PlayerPrefs: typed values kept in memory and written to PlayerPrefs.json under Application.persistentDataPath on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        // values are stored as "i:5", "f:0.5" or "s:text"
        private static Dictionary<string, string> s_Values = new Dictionary<string, string>();

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }

        public static void Save()
        {
            if (Application.persistentDataPath != "")
            {
                File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values));
            }
        }

        private static void Set(string key, string value)
        {
            s_Values[key] = value;
            // Every change rewrites the whole file at once, while Unity writes preferences to disk
            // only on Save or when the application quits.
            Save();
        }

        private static string Get(string key, char type)
        {
            string v;
            return s_Values.TryGetValue(key, out v) && v[0] == type ? v.Substring(2) : null;
        }

        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + value);

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

        public static void DeleteKey(string key)
        {
            if (s_Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            s_Values.Clear();
            Save();
        }
    }
}
