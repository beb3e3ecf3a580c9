// Stand-in for Unity's PlayerPrefs: a key-value store kept as JSON in <Engine.PersistentPath>/PlayerPrefs.json.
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
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object s_Lock = new object();
        static Store s_Store;

        static string FilePath { get { return Path.Combine(Engine.PersistentPath, "PlayerPrefs.json"); } }

        internal static void Unload() { lock (s_Lock) s_Store = null; }

        static Store Data
        {
            get
            {
                if (s_Store != null) return s_Store;
                try
                {
                    if (File.Exists(FilePath)) s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath));
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + ": " + e.Message); }
                if (s_Store == null) s_Store = new Store();
                return s_Store;
            }
        }

        static void Write()
        {
            try
            {
                Directory.CreateDirectory(Engine.PersistentPath);
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(Data));
                File.Move(tmp, FilePath, true);
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot write " + FilePath + ": " + e.Message); }
        }

        static void Forget(Store s, string key)
        {
            s.Ints.Remove(key);
            s.Floats.Remove(key);
            s.Strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            // Every set writes the whole file at once in this stub; Unity keeps changes in memory
            // until Save or quit.
            lock (s_Lock) { Store s = Data; Forget(s, key); s.Ints[key] = value; Write(); }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock) { Store s = Data; Forget(s, key); s.Strings[key] = value ?? ""; Write(); }
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock) { int v; return Data.Ints.TryGetValue(key, out v) ? v : defaultValue; }
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock) { string v; return Data.Strings.TryGetValue(key, out v) ? v : defaultValue; }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock) { Forget(Data, key); Write(); }
        }

        public static void Save()
        {
            // Save only rewrites the file here, since every change is already written.
            lock (s_Lock) Write();
        }
    }
}
