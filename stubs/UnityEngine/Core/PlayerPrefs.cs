// Stand-in for Unity's PlayerPrefs (UnityEngine): small typed values kept in a JSON file under
// Application.persistentDataPath (PlayerPrefs.json), loaded on first use and written on each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_store;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (s_store != null) return s_store;
                string path = FilePath;
                if (File.Exists(path))
                {
                    try
                    {
                        s_store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
                    }
                }
                s_store ??= new Store();
                s_store.ints ??= new Dictionary<string, int>();
                s_store.floats ??= new Dictionary<string, float>();
                s_store.strings ??= new Dictionary<string, string>();
                return s_store;
            }
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Data.ints[key] = value;
            // Each Set call writes the whole file at once, unlike Unity, which keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            Remove(key);
            Data.strings[key] = value ?? "";
            Save();
        }

        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);

        /// <summary>Writes every value to the file.</summary>
        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }

        static void Remove(string key)
        {
            Store d = Data;
            d.ints.Remove(key);
            d.floats.Remove(key);
            d.strings.Remove(key);
        }

        /// <summary>Forgets the cached values (Engine.Reset); the file is read again on next use.</summary>
        internal static void ResetCache() => s_store = null;
    }
}
