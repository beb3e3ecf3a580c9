// Engine internals: which fields Unity's serializer keeps (used by Instantiate and by the serialized-reference filling).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Serialized fields of a script or [Serializable] type, base classes included, engine base classes excluded.
        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                FieldInfo[] result;
                if (s_Fields.TryGetValue(type, out result)) return result;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsEngineBase(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Flags))
                        if (IsSerialized(f)) list.Add(f);
                return s_Fields[type] = list.ToArray();
            }
        }

        internal static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object);
        }

        // The stand-in's own component types (Camera, Collider...): all their fields are native data, copied whole.
        internal static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            // Unity's serializer keeps an auto-property's private backing field only when it is
            // marked [field: SerializeField]. This check also keeps the backing field of a public
            // get-and-set auto-property without that mark.
            bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || IsPublicAutoProperty(f);
            return marked && IsSerializableType(f.FieldType);
        }

        // Backing field of a public auto-property: kept like a public field so that stand-ins' state survives Instantiate.
        static bool IsPublicAutoProperty(FieldInfo f)
        {
            if (!f.Name.StartsWith("<", StringComparison.Ordinal) || !f.Name.EndsWith(">k__BackingField", StringComparison.Ordinal)) return false;
            string prop = f.Name.Substring(1, f.Name.IndexOf('>') - 1);
            PropertyInfo p = f.DeclaringType.GetProperty(prop, Flags);
            return p != null && p.GetMethod != null && p.GetMethod.IsPublic && p.SetMethod != null && p.SetMethod.IsPublic;
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if ((t.IsArray && t.GetArrayRank() == 1) || IsList(t))
            {
                Type e = ElementType(t);
                return !e.IsArray && !IsList(e) && IsSerializableType(e);
            }
            if (t.IsValueType && IsEngineType(t)) return true;
            return IsSerializableClass(t);
        }

        internal static bool IsSerializableClass(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsArray || t.IsInterface || t.IsAbstract || t.IsGenericType || t.IsPointer) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}
