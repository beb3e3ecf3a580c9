// Stand-in for Unity's Resources: prefabs from the host's prefab table, else text assets from <DataPath>/Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, TextAsset> s_Texts = new Dictionary<string, TextAsset>();

        internal static void ClearCache() { lock (s_Texts) s_Texts.Clear(); }

        public static Object Load(string path)
        {
            GameObject prefab = Engine.GetPrefab(path);
            if (prefab != null) return prefab;
            return LoadText(path);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == null || systemTypeInstance == typeof(Object)) return Load(path);
            if (systemTypeInstance == typeof(GameObject)) return Engine.GetPrefab(path);
            if (typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                GameObject prefab = Engine.GetPrefab(path);
                return prefab != null ? prefab.GetComponent(systemTypeInstance) : null;
            }
            if (systemTypeInstance == typeof(TextAsset)) return LoadText(path);
            // Any other asset type gives null in this stub; Unity would load it from the Resources
            // folders.
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation is finished at once and unloads nothing here, unlike Unity, where it
            // runs over later frames.
            AsyncOperation op = new AsyncOperation();
            op.m_IsDone = true;
            op.m_Progress = 1f;
            return op;
        }

        static TextAsset LoadText(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            lock (s_Texts)
            {
                TextAsset cached;
                if (s_Texts.TryGetValue(path, out cached)) return cached;
                string file = FindFile(path);
                if (file == null) return null;
                int slash = path.LastIndexOf('/');
                TextAsset ta = new TextAsset(File.ReadAllBytes(file), slash < 0 ? path : path.Substring(slash + 1));
                s_Texts[path] = ta;
                return ta;
            }
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Engine.DataPath, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            if (File.Exists(full)) return full;
            string[] hits = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            Array.Sort(hits, StringComparer.Ordinal);
            foreach (string h in hits)
                if (Path.GetFileNameWithoutExtension(h) == Path.GetFileName(full)) return h;
            return null;
        }
    }
}
