// Stand-in for UnityEngine (the engine is not rebuilt here): PlayerPrefs, kept in the JSON file
// EngineHost.PlayerPrefsPath (read at first use and when the path changes, written on every change).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Every set rewrites the whole JSON file at once, unlike Unity, which holds changes in memory
    /// until PlayerPrefs.Save or quit. A file that fails to parse is only logged and read as empty,
    /// so the next set overwrites it. Booleans, nulls and nested values in the file are dropped on
    /// load.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly object _lock = new object();
        private static Dictionary<string, object> _values = new Dictionary<string, object>();
        private static string _loadedPath;

        public static string GetString(string key)
        {
            return Get(key, "");
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        /// <summary> A value stored with another type reads as the default, as in the engine. </summary>
        private static T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                EnsureLoaded();
                return _values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (_lock)
            {
                EnsureLoaded();
                _values[key] = value;
                Write();
            }
        }

        private static void EnsureLoaded()
        {
            string path = EngineHost.PlayerPrefsPath;
            if (path == _loadedPath)
            {
                return;
            }
            _loadedPath = path;
            _values = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return;
            }
            JObject root;
            try
            {
                root = JObject.Parse(File.ReadAllText(path));
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message);
                return;
            }
            foreach (KeyValuePair<string, JToken> pair in root)
            {
                switch (pair.Value.Type)
                {
                    case JTokenType.Integer:
                        _values[pair.Key] = (int)(long)pair.Value;
                        break;
                    case JTokenType.Float:
                        _values[pair.Key] = (float)(double)pair.Value;
                        break;
                    case JTokenType.String:
                        _values[pair.Key] = (string)pair.Value;
                        break;
                }
            }
        }

        private static void Write()
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(_loadedPath));
            Directory.CreateDirectory(directory);
            var root = new JObject();
            foreach (KeyValuePair<string, object> pair in _values)
            {
                root[pair.Key] = JToken.FromObject(pair.Value);
            }
            File.WriteAllText(_loadedPath, root.ToString(Formatting.Indented));
        }
    }
}
