// Engine internals: finds script methods by name (cached per type) and calls them, logging exceptions as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static MethodInfo[] Named(Type type, string name)
        {
            lock (s_Methods)
            {
                Dictionary<string, MethodInfo[]> byName;
                if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo[]>();
                MethodInfo[] found;
                if (byName.TryGetValue(name, out found)) return found;
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !Shadowed(list, m))
                            list.Add(m);
                return byName[name] = list.ToArray();
            }
        }

        static bool Shadowed(List<MethodInfo> list, MethodInfo m)
        {
            foreach (MethodInfo k in list)
                if (k.GetParameters().Length == m.GetParameters().Length) return true;
            return false;
        }

        // A parameterless method, or one with a single parameter when value fits it.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in Named(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) none = none ?? m;
                else if (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null
                                       : ps[0].ParameterType.IsInstanceOfType(value)) one = one ?? m;
            }
            if (value != null) return one ?? none;
            return none ?? one;
        }

        internal static MethodInfo FindExact(Type type, string name, Type paramType)
        {
            foreach (MethodInfo m in Named(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (paramType == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType == paramType) return m;
            }
            return null;
        }

        internal static object Call(object target, MethodInfo m, object value)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Sends to every script on the object; true if any had the method.
        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, value);
                if (m == null) continue;
                received = true;
                Call(mb, m, value);
            }
            return received;
        }
    }
}
