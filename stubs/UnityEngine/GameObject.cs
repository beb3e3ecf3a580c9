// Stand-in for Unity's GameObject: a named node of the scene tree holding components, with activation and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_KeepOnLoad;
        internal bool m_IsAsset;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components) : this((Transform)null, name)
        {
            if (components != null)
                foreach (Type t in components) AddComponent(t);
        }

        // Placed straight under its parent (a copy's node), with no root entry in between; a root when there is none.
        internal GameObject(Transform parent, string name)
        {
            m_Name = name ?? "";
            m_IsAsset = Engine.s_PrefabBuildDepth > 0;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (parent != null) { m_Transform.m_Parent = parent; parent.m_Children.Add(m_Transform); }
            else if (!m_IsAsset) Engine.AddRoot(this);
            Engine.OnCreated(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any integer is stored here, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, and null becomes "Untagged", while Unity throws
        /// for a tag that is not defined in the tag manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.OnActiveChanged(this, now);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == null || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            // Only the first type named by each RequireComponent is added here, while Unity adds
            // each of the up to three types the attribute can name.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !m_IsAsset) Engine.RegisterBehaviour(mb);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components) if (c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            foreach (Transform child in m_Transform.m_Children)
            {
                Component found = child.m_GameObject.GetComponentInChildren(type);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive)) list.Add((T)(object)c);
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            if (includeInactive || activeInHierarchy) Collect(this, type, includeInactive, list);
            return list.ToArray();
        }

        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform child in go.m_Transform.m_Children)
                if (includeInactive || child.m_GameObject.m_ActiveSelf) Collect(child.m_GameObject, type, includeInactive, list);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    received |= Messages.Send(t.m_GameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool fromRoot = name.StartsWith("/");
            string path = fromRoot ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject root in Engine.RootObjects())
            {
                if (!root.activeInHierarchy) continue;
                Transform[] candidates = fromRoot ? new[] { root.transform } : root.transform.GetComponentsInChildren<Transform>(false);
                foreach (Transform t in candidates)
                {
                    if (t.m_GameObject.m_Name != first) continue;
                    Transform hit = rest == null ? t : t.Find(rest);
                    if (hit != null && hit.m_GameObject.activeInHierarchy) return hit.m_GameObject;
                }
            }
            return null;
        }
    }
}
