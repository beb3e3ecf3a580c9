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

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Layers)
            {
                int layer;
                if (s_Layers.TryGetValue(layerName, out layer)) return layer;
                // Unknown names get a new layer from 8 here; Unity returns -1 for them.
                int next = 8;
                foreach (int v in s_Layers.Values) if (v >= next) next = v + 1;
                if (next > 31) return -1;
                s_Layers[layerName] = next;
                return next;
            }
        }
    }
}
