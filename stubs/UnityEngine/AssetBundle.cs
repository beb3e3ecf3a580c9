// Stand-in for Unity's AssetBundle: the downloaded bytes are one text asset; GameObjects come from the host's prefab table.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly byte[] m_Bytes;

        internal AssetBundle(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

        /// <summary>
        /// Any name gives the whole bundle as text and never null; Unity returns null for an asset
        /// the bundle lacks.
        /// </summary>
        public Object Load(string name) { return new TextAsset(m_Bytes, name); }

        public Object Load(string name, Type type)
        {
            if (type == typeof(GameObject)) return Engine.FindPrefabByName(name);
            if (type != null && typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Engine.FindPrefabByName(name);
                return prefab != null ? prefab.GetComponent(type) : null;
            }
            if (type == null || type == typeof(Object) || type == typeof(TextAsset)) return Load(name);
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects) { }

        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            AssetBundleCreateRequest req = new AssetBundleCreateRequest(new AssetBundle(binary));
            return req;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly AssetBundle m_Bundle;

        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            m_Bundle = bundle;
            m_IsDone = true;
            m_Progress = 1f;
        }

        public AssetBundle assetBundle { get { return m_Bundle; } }
    }
}
