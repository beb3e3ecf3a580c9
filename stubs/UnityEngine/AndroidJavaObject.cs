// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: no Java here; calls return defaults unless the host answers through Handler.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Host hook (not Unity's): (class name, member, args) to the value returned; null gives defaults.</summary>
        public static Func<string, string, object[], object> Handler;

        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        static T Ask<T>(string cls, string member, object[] args)
        {
            Func<string, string, object[], object> h = Handler;
            object r = h != null ? h(cls, member, args) : null;
            if (r is T) return (T)r;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(cls + "." + member);
            return default(T);
        }

        public void Call(string methodName, params object[] args) { Ask<object>(m_ClassName, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Ask<T>(m_ClassName, methodName, args); }
        public T GetStatic<T>(string fieldName) { return Ask<T>(m_ClassName, fieldName, null); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
