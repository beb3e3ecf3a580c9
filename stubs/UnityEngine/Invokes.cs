// Engine internals: MonoBehaviour.Invoke / InvokeRepeating timers, fired on game time.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Name;
            public float At;
            public float Repeat;
            public bool Cancelled;
        }

        static List<Entry> s_Entries = new List<Entry>();

        internal static void Clear() { s_Entries = new List<Entry>(); }

        internal static void Add(MonoBehaviour owner, string name, float time, float repeat)
        {
            if (repeat == 0f) { Debug.LogError("InvokeRepeating: repeat rate must be greater than 0"); return; }
            s_Entries.Add(new Entry { Owner = owner, Name = name, At = Time.time + time, Repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_Entries)
                if (ReferenceEquals(e.Owner, owner) && (name == null || e.Name == name)) e.Cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (Entry e in s_Entries)
                if (!e.Cancelled && ReferenceEquals(e.Owner, owner) && (name == null || e.Name == name)) return true;
            return false;
        }

        internal static void Process()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.Cancelled) continue;
                if (e.Owner.m_Destroyed) { e.Cancelled = true; continue; }
                if (Time.time < e.At) continue;
                if (e.Repeat > 0f) e.At += e.Repeat; else e.Cancelled = true;
                MethodInfo m = Messages.FindExact(e.Owner.GetType(), e.Name, null);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called."); continue; }
                Messages.Call(e.Owner, m, null);
            }
            s_Entries.RemoveAll(e => e.Cancelled);
        }
    }
}
