// Engine internals: Instantiate's deep copy of an object tree; references into the copied tree are pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if ((object)srcGo == null && original is Component) srcGo = ((Component)original).m_GameObject;
            if ((object)srcGo == null)
            {
                Object plain = (Object)typeof(object).GetMethod("MemberwiseClone", Flags).Invoke(original, null);
                plain.m_Name = original.m_Name + "(Clone)";
                return plain;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy;
            Engine.BeginDefer();
            try
            {
                copy = CloneTree(srcGo, null, map, pairs);
                copy.m_Transform.localPosition = srcGo.m_Transform.position;
                copy.m_Transform.localRotation = srcGo.m_Transform.rotation;
                foreach (KeyValuePair<Component, Component> p in pairs) CopyComponent(p.Key, p.Value, map);
                copy.m_Name = srcGo.m_Name + "(Clone)";
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { Engine.EndDefer(); }
            return original is Component ? (Object)map[original] : copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(parent, src.m_Name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            Transform st = src.m_Transform, dt = dst.m_Transform;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)Serialization.NewInstance(c.GetType());
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
                dst.AttachComponent(nc);
            }
            foreach (Transform child in st.m_Children.ToArray())
                if (!child.m_Destroyed) CloneTree(child.m_GameObject, dt, map, pairs);
            return dst;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            Behaviour sb = src as Behaviour;
            if (sb != null) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            for (Type t = src.GetType(); t != null && !Serialization.IsEngineBase(t); t = t.BaseType)
            {
                if (Serialization.IsEngineType(t))
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                        if (!f.IsStatic && !f.IsLiteral) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
            foreach (FieldInfo f in Serialization.Fields(src.GetType()))
                if (!Serialization.IsEngineType(f.DeclaringType)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        internal static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if ((object)o != null)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsArray)
            {
                Array src = (Array)v;
                Array arr = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
                return arr;
            }
            if (Serialization.IsList(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(CopyValue(e, map, depth + 1));
                return list;
            }
            if (t.IsValueType && Serialization.IsEngineType(t)) return v;
            if (!Serialization.IsSerializableClass(t)) return v;
            // Copying stops at a nesting depth of 7 here, where a nested class becomes null and a
            // struct is kept as is, while Unity's serializer only stops at a depth of 10.
            if (depth >= 7) return t.IsValueType ? v : null;
            object copy = Serialization.NewInstance(t);
            foreach (FieldInfo f in Serialization.Fields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
