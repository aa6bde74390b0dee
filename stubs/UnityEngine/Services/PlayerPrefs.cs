// Stand-in for UnityEngine.PlayerPrefs (Unity engine; not rebuilt): values in memory, kept in the JSON file named by PLAYERPREFS_PATH.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string path;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    Reload();
                }
                return values;
            }
        }

        // Stand-in only: re-reads PLAYERPREFS_PATH and the file it names, dropping unsaved values.
        public static void Reload()
        {
            path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
            if (string.IsNullOrEmpty(path))
            {
                path = "playerprefs.json";
            }
            values = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return;
            }
            var file = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(path));
            foreach (KeyValuePair<string, Dictionary<string, JsonElement>> section in file)
            {
                foreach (KeyValuePair<string, JsonElement> kv in section.Value)
                {
                    values[kv.Key] = section.Key == "int" ? kv.Value.GetInt32()
                        : section.Key == "float" ? kv.Value.GetSingle() : (object)kv.Value.GetString();
                }
            }
        }

        // Writes {"int": {..}, "float": {..}, "string": {..}}.
        public static void Save()
        {
            // Unity's Save writes to platform storage (the registry on Windows, a plist on macOS);
            // this stub writes one JSON file grouped by value type and creates its folder.
            var file = new Dictionary<string, Dictionary<string, object>>
            {
                ["int"] = new Dictionary<string, object>(),
                ["float"] = new Dictionary<string, object>(),
                ["string"] = new Dictionary<string, object>(),
            };
            foreach (KeyValuePair<string, object> kv in Values)
            {
                file[kv.Value is int ? "int" : kv.Value is float ? "float" : "string"][kv.Key] = kv.Value;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            var options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            File.WriteAllText(path, JsonSerializer.Serialize(file, options));
        }

        private static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);

        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);

        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static void DeleteKey(string key) => Values.Remove(key);
    }
}
