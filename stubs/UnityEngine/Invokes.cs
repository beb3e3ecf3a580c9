// Engine internals: MonoBehaviour.Invoke timers, fired once on game time.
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
            public bool Cancelled;
        }

        static List<Entry> s_Entries = new List<Entry>();

        internal static void Clear() { s_Entries = new List<Entry>(); }

        internal static void Add(MonoBehaviour owner, string name, float time)
        {
            s_Entries.Add(new Entry { Owner = owner, Name = name, At = Time.time + time });
        }

        internal static void Cancel(MonoBehaviour owner)
        {
            foreach (Entry e in s_Entries)
                if (ReferenceEquals(e.Owner, owner)) e.Cancelled = true;
        }

        internal static void Process()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.Cancelled) continue;
                if (e.Owner.m_Destroyed) { e.Cancelled = true; continue; }
                if (Time.time < e.At) continue;
                e.Cancelled = true;
                MethodInfo m = Messages.FindExact(e.Owner.GetType(), e.Name, null);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called."); continue; }
                Messages.Call(e.Owner, m, null);
            }
            s_Entries.RemoveAll(e => e.Cancelled);
        }
    }
}
