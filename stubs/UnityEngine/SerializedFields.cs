// Engine internals: stands in for what a scene or prefab file holds: unset serialized references get objects of their own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const int MaxDepth = 8;
        static int s_Budget;

        internal static void Fill(GameObject root)
        {
            s_Budget = 20000;
            bool asset = root.m_IsAsset;
            if (asset) Engine.s_PrefabBuildDepth++;
            try
            {
                foreach (Transform t in root.transform.GetComponentsInChildren<Transform>(true))
                    FillObject(t.m_GameObject, 0);
            }
            finally { if (asset) Engine.s_PrefabBuildDepth--; }
        }

        static void FillObject(GameObject go, int depth)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (!(c is Transform)) FillComponent(c, depth);
        }

        static void FillComponent(Component c, int depth)
        {
            foreach (FieldInfo f in Serialization.Fields(c.GetType()))
            {
                Type ft = f.FieldType;
                object val = f.GetValue(c);
                if (val != null) continue;
                // a [HideInInspector] reference cannot be set in the editor: the file holds none
                if (typeof(Object).IsAssignableFrom(ft) && f.IsDefined(typeof(HideInInspector), true)) continue;
                if (ft == typeof(GameObject))
                {
                    if (s_Budget-- <= 0) continue;
                    f.SetValue(c, NewChild(c, f.Name));
                }
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    Component found = ft == typeof(Transform) ? null : FindUpwards(c.m_GameObject, ft);
                    if (found != null) { f.SetValue(c, found); continue; }
                    if (!Creatable(ft) || depth >= MaxDepth || s_Budget-- <= 0) continue;
                    GameObject child = NewChild(c, f.Name);
                    Component made = ft == typeof(Transform) ? child.transform : child.AddComponent(ft);
                    f.SetValue(c, made);
                    FillObject(child, depth + 1);
                }
                else FillPlain(c, f, 0);
            }
        }

        static bool Creatable(Type t)
        {
            return !t.IsAbstract && !t.IsGenericTypeDefinition && !Serialization.IsEngineBase(t);
        }

        static GameObject NewChild(Component owner, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            child.layer = owner.m_GameObject.layer;
            return child;
        }

        static Component FindUpwards(GameObject go, Type t)
        {
            for (Transform tr = go.transform; tr != null; tr = tr.m_Parent)
            {
                Component c = tr.m_GameObject.GetComponent(t);
                if (c != null) return c;
            }
            return null;
        }

        // Strings, arrays, lists and [Serializable] classes that nothing set: as Unity's serializer leaves them.
        static void FillPlain(object owner, FieldInfo f, int depth)
        {
            Type ft = f.FieldType;
            if (ft == typeof(string)) f.SetValue(owner, "");
            else if (ft.IsArray) f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
            else if (Serialization.IsList(ft)) f.SetValue(owner, Activator.CreateInstance(ft));
            else if (Serialization.IsSerializableClass(ft) && !ft.IsValueType && depth < MaxDepth)
            {
                object inst;
                try { inst = Serialization.NewInstance(ft); }
                catch (Exception) { return; }
                foreach (FieldInfo g in Serialization.Fields(ft))
                    if (g.GetValue(inst) == null && !typeof(Object).IsAssignableFrom(g.FieldType)) FillPlain(inst, g, depth + 1);
                f.SetValue(owner, inst);
            }
        }
    }
}
