// Stand-in for Unity's LayerMask: layer names and numbers (Unity's built-in layers, others numbered from 8 on first use).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Layers)
            {
                int layer;
                if (s_Layers.TryGetValue(layerName, out layer)) return layer;
                int next = 8;
                foreach (int v in s_Layers.Values) if (v >= next) next = v + 1;
                if (next > 31) return -1;
                s_Layers[layerName] = next;
                return next;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (s_Layers)
                foreach (KeyValuePair<string, int> kv in s_Layers) if (kv.Value == layer) return kv.Key;
            return "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
