// Stand-in for Unity's Object: names, "fake null" for destroyed objects, Instantiate, Destroy, DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;
        internal bool m_Destroyed;
        internal string m_Name = "";
        readonly int m_InstanceId = s_NextId++;

        /// <summary>
        /// The getter returns the stored name even after Destroy. Unity throws a
        /// MissingReferenceException when name is read on a destroyed object.
        /// </summary>
        public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNullLike(Object o) { return (object)o == null || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNullLike(x), yn = IsNullLike(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object o) { return !IsNullLike(o); }

        public override bool Equals(object other)
        {
            if (other == null) return m_Destroyed;
            Object o = other as Object;
            return (object)o != null && this == o;
        }

        public override int GetHashCode() { return m_InstanceId; }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, position, rotation);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNullLike(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component) go = ((Component)target).gameObject;
            if (go) go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject root in Engine.RootObjects())
            {
                if (type == typeof(GameObject))
                {
                    foreach (Transform t in root.transform.GetComponentsInChildren<Transform>(false)) found.Add(t.gameObject);
                }
                else
                {
                    foreach (Component c in root.GetComponentsInChildren(type, false)) found.Add(c);
                }
            }
            return found.ToArray();
        }
    }
}
