// Engine internals: runs coroutines frame by frame (null, WaitForSeconds, WaitForEndOfFrame, WWW, AsyncOperation, Coroutine, nested IEnumerator).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        static List<Coroutine> s_Running = new List<Coroutine>();

        internal static void Clear() { s_Running = new List<Coroutine>(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            // A null routine gives null here; Unity's StartCoroutine throws a
            // NullReferenceException instead.
            if (routine == null) return null;
            if (owner == null || owner.m_GameObject == null || owner.m_GameObject.m_IsAsset || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner != null ? owner.name : "") + "' is inactive!");
                return null;
            }
            return Begin(owner, routine);
        }

        static Coroutine Begin(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            object current;
            try
            {
                if (!c.m_Routine.MoveNext()) { Finish(c); return; }
                current = c.m_Routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(c);
                return;
            }
            c.m_Wait = current;
            c.m_WaitFrame = Time.frameCount;
            WaitForSeconds w = current as WaitForSeconds;
            if (w != null) c.m_WaitUntil = Time.time + w.m_Seconds;
            IEnumerator nested = current as IEnumerator;
            if (nested != null && !c.m_Done)
            {
                c.m_Child = Begin(c.m_Owner, nested);
                c.m_Wait = c.m_Child;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            if (c.m_Child != null && !c.m_Child.m_Done) Finish(c.m_Child);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= c.m_WaitUntil;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return Time.frameCount > c.m_WaitFrame;
        }

        // One pass: after Update (endOfFrame false) or after LateUpdate (true).
        internal static void Process(bool endOfFrame)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                GameObject go = c.m_Owner.m_GameObject;
                if (c.m_Owner.m_Destroyed || go == null || !go.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running) if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
        }
    }
}
