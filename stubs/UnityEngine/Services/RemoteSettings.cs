// Stand-in for UnityEngine.RemoteSettings (Unity Remote Settings service; not rebuilt): values from the JSON file named by REMOTE_SETTINGS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        private static Dictionary<string, JsonElement> values;

        static RemoteSettings()
        {
            EngineLoop.OnReset += () =>
            {
                values = null;
                Updated = null;
            };
        }

        /// <summary>
        /// Nothing in this stub raises Updated; Unity raises it after new settings have been
        /// fetched from the server and parsed.
        /// </summary>
        public static event Action Updated;

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, JsonElement>();
                    string path = Environment.GetEnvironmentVariable("REMOTE_SETTINGS");
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                        {
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                values[p.Name] = p.Value.Clone();
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return Values.TryGetValue(key, out JsonElement e) && (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False)
                ? e.GetBoolean() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
    }
}
