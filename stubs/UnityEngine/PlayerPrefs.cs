// Stand-in for UnityEngine.PlayerPrefs: kept in PlayerPrefs.json in Application.persistentDataPath,
// read at the first access (again after Engine.Reset); Save writes the file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs_;
        static string loaded_path_;

        static Dictionary<string, JsonElement> prefs
        {
            get
            {
                if (prefs_ == null)
                {
                    loaded_path_ = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                    prefs_ = File.Exists(loaded_path_)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loaded_path_))
                        : new Dictionary<string, JsonElement>();
                }
                return prefs_;
            }
        }

        public static void SetInt(string key, int value) { prefs[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetFloat(string key, float value) { prefs[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { prefs[key] = JsonSerializer.SerializeToElement(value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement e;
            return prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            JsonElement e;
            return prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement e;
            return prefs.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { prefs.Remove(key); }
        public static void DeleteAll() { prefs.Clear(); }

        /// <summary>Host: read the file again (the next access).</summary>
        internal static void Reload() { prefs_ = null; }

        /// <summary>
        /// Only Save writes the file here; Unity also writes PlayerPrefs when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            string json = JsonSerializer.Serialize(prefs);
            File.WriteAllText(loaded_path_, json);
        }
    }
}
