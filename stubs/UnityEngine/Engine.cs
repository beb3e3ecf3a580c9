// Host API of the engine stand-in (not Unity's): scene and prefab tables, the frame loop, the life cycle, destroys and level loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        sealed class Life
        {
            public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy;
        }

        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Action<GameObject>> s_Prefabs = new Dictionary<string, Action<GameObject>>();
        static readonly Dictionary<string, GameObject> s_PrefabCache = new Dictionary<string, GameObject>();
        static readonly Dictionary<Type, Life> s_Life = new Dictionary<Type, Life>();

        internal static int s_PrefabBuildDepth;
        static List<GameObject> s_Roots = new List<GameObject>();
        static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static int s_DeferDepth;
        static List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
        static int s_SceneBuildDepth;
        static List<GameObject> s_SceneCreated = new List<GameObject>();
        static List<Object> s_PendingDestroy = new List<Object>();
        static List<KeyValuePair<float, Object>> s_TimedDestroy = new List<KeyValuePair<float, Object>>();
        static string s_PendingLevel;
        static AsyncOperation s_PendingAsync;
        static string s_PendingAsyncLevel;
        static int s_AsyncFrames;
        static float s_FixedAccum;

        static string s_DataPath;
        static string s_PersistentPath;

        /// <summary>Folder holding the game's data files (Resources/ text assets, StreamingAssets/).</summary>
        public static string DataPath
        {
            get { return s_DataPath ?? (s_DataPath = Path.Combine(AppContext.BaseDirectory, "Data")); }
            set { s_DataPath = value; }
        }

        /// <summary>Folder for PlayerPrefs and Application.persistentDataPath.</summary>
        public static string PersistentPath
        {
            get
            {
                if (s_PersistentPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
                    // The folder comes from the GAME_PERSISTENT_PATH variable or else a fixed
                    // folder under the system temp path, unlike Unity, which picks a folder for
                    // each platform from the company and product names.
                    s_PersistentPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "game-persistent");
                }
                return s_PersistentPath;
            }
            set { s_PersistentPath = value; PlayerPrefs.Unload(); }
        }

        public static string LoadedLevelName { get; private set; } = "";
        /// <summary>
        /// A fixed value that the host sets by hand, unlike Unity, which reports the device's
        /// actual connection state.
        /// </summary>
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool QuitRequested { get; set; }

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        public static void RegisterPrefab(string path, Action<GameObject> build)
        {
            s_Prefabs[path] = build;
            s_PrefabCache.Remove(path);
        }

        /// <summary>Unloads the current scene (all but DontDestroyOnLoad roots) and builds the named one now.</summary>
        public static void LoadScene(string name)
        {
            if (!IsKnownLevel(name)) return;
            Action build = s_Scenes[name];
            foreach (GameObject root in s_Roots.ToArray())
                if (!root.m_Destroyed && !root.m_KeepOnLoad) DestroyNow(root);
            FlushDestroys();
            LoadedLevelName = name;
            s_SceneBuildDepth++;
            List<GameObject> created = s_SceneCreated = new List<GameObject>();
            BeginDefer();
            try
            {
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { s_SceneBuildDepth--; }
                List<GameObject> roots = new List<GameObject>();
                foreach (GameObject go in created)
                {
                    if (go.m_Destroyed || go.m_IsAsset) continue;
                    GameObject r = go.transform.root.gameObject;
                    if (!roots.Contains(r)) roots.Add(r);
                }
                foreach (GameObject r in roots) SerializedFields.Fill(r);
            }
            finally { EndDefer(); }
        }

        /// <summary>One frame: Start, FixedUpdate, Update, invokes and coroutines, LateUpdate, end-of-frame destroys and level loads.</summary>
        public static void Step(float dt)
        {
            if (dt < 0f) dt = 0f;
            Time.BeginFrame(dt);
            RunStarts();
            s_FixedAccum += Time.deltaTime;
            for (int i = 0; s_FixedAccum >= Time.fixedDeltaTime && i < 5; i++)
            {
                s_FixedAccum -= Time.fixedDeltaTime;
                CallStarted(l => l.FixedUpdate);
            }
            if (s_FixedAccum > Time.fixedDeltaTime) s_FixedAccum = 0f;
            CallStarted(l => l.Update);
            Invokes.Process();
            Coroutines.Process(false);
            CallStarted(l => l.LateUpdate);
            Coroutines.Process(true);
            EndOfFrame();
            Input.EndFrame();
        }

        /// <summary>Blocks until no WWW request is running or the timeout passes; true if none is left.</summary>
        public static bool WaitForRequests(int timeoutMilliseconds)
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            while (WWW.PendingCount > 0)
            {
                if (sw.ElapsedMilliseconds >= timeoutMilliseconds) return false;
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Destroys everything and clears time, caches and pending work; keeps the scene and prefab tables unless told.</summary>
        public static void Reset(bool keepRegistrations = true)
        {
            foreach (GameObject root in s_Roots.ToArray())
                if (!root.m_Destroyed) DestroyNow(root);
            s_Roots = new List<GameObject>();
            s_Behaviours = new List<MonoBehaviour>();
            s_Deferred = new List<MonoBehaviour>();
            s_DeferDepth = 0;
            s_SceneBuildDepth = 0;
            s_PrefabBuildDepth = 0;
            s_PendingDestroy = new List<Object>();
            s_TimedDestroy = new List<KeyValuePair<float, Object>>();
            s_PendingLevel = null;
            s_PendingAsync = null;
            s_FixedAccum = 0f;
            s_PrefabCache.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Resources.ClearCache();
            PlayerPrefs.Unload();
            Time.Reset();
            Input.Reset();
            LoadedLevelName = "";
            QuitRequested = false;
            if (!keepRegistrations)
            {
                s_Scenes.Clear();
                s_Prefabs.Clear();
            }
        }

        /// <summary>The scene's live root objects, DontDestroyOnLoad ones included.</summary>
        public static GameObject[] RootObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_Roots) if (!go.m_Destroyed) list.Add(go);
            return list.ToArray();
        }

        /// <summary>Sends a message (e.g. OnApplicationPause with true) to every script on an active object.</summary>
        public static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Awoken || !mb.m_GameObject.activeInHierarchy) continue;
                MethodInfo m = Messages.FindMethod(mb.GetType(), message, arg);
                if (m != null) Messages.Call(mb, m, arg);
            }
        }

        // ---- prefabs ----

        internal static GameObject GetPrefab(string path)
        {
            if (path == null) return null;
            GameObject cached;
            if (s_PrefabCache.TryGetValue(path, out cached) && !cached.m_Destroyed) return cached;
            Action<GameObject> build;
            if (!s_Prefabs.TryGetValue(path, out build)) return null;
            int slash = path.LastIndexOf('/');
            s_PrefabBuildDepth++;
            GameObject root = null;
            try
            {
                root = new GameObject(slash < 0 ? path : path.Substring(slash + 1));
                build(root);
                SerializedFields.Fill(root);
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_PrefabBuildDepth--; }
            s_PrefabCache[path] = root;
            return root;
        }

        internal static GameObject FindPrefabByName(string name)
        {
            if (name == null) return null;
            if (s_Prefabs.ContainsKey(name)) return GetPrefab(name);
            foreach (string path in s_Prefabs.Keys)
                if (path.EndsWith("/" + name, StringComparison.Ordinal)) return GetPrefab(path);
            return null;
        }

        // ---- scene roots ----

        internal static void AddRoot(GameObject go)
        {
            if (!s_Roots.Contains(go)) s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

        internal static void OnCreated(GameObject go)
        {
            if (s_SceneBuildDepth > 0 && !go.m_IsAsset) s_SceneCreated.Add(go);
        }

        // ---- life cycle ----

        static Life GetLife(MonoBehaviour mb)
        {
            Type t = mb.GetType();
            Life l;
            if (!s_Life.TryGetValue(t, out l))
            {
                l = new Life
                {
                    Awake = Messages.FindExact(t, "Awake", null),
                    Start = Messages.FindExact(t, "Start", null),
                    Update = Messages.FindExact(t, "Update", null),
                    LateUpdate = Messages.FindExact(t, "LateUpdate", null),
                    FixedUpdate = Messages.FindExact(t, "FixedUpdate", null),
                    OnEnable = Messages.FindExact(t, "OnEnable", null),
                    OnDisable = Messages.FindExact(t, "OnDisable", null),
                    OnDestroy = Messages.FindExact(t, "OnDestroy", null),
                };
                s_Life[t] = l;
            }
            return l;
        }

        static object CallLife(MonoBehaviour mb, MethodInfo m)
        {
            return m == null ? null : Messages.Call(mb, m, null);
        }

        // One frame message (Update, LateUpdate, FixedUpdate) to every started, runnable script that has it.
        static void CallStarted(Func<Life, MethodInfo> which)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                MethodInfo m = which(GetLife(mb));
                if (m != null && mb.m_Started && Runnable(mb)) CallLife(mb, m);
            }
        }

        static bool Runnable(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Awoken && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
        }

        internal static void BeginDefer() { s_DeferDepth++; }

        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            s_DeferDepth = 0;
            while (s_Deferred.Count > 0)
            {
                List<MonoBehaviour> list = s_Deferred;
                s_Deferred = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in list)
                {
                    mb.m_Deferred = false;
                    Activate(mb);
                }
            }
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
            if (s_DeferDepth > 0) { mb.m_Deferred = true; s_Deferred.Add(mb); }
            else Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_Deferred || mb.m_GameObject.m_IsAsset || !mb.m_GameObject.activeInHierarchy) return;
            Life l = GetLife(mb);
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallLife(mb, l.Awake);
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            }
            if (mb.m_Enabled && !mb.m_EnableRunning)
            {
                mb.m_EnableRunning = true;
                CallLife(mb, l.OnEnable);
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_EnableRunning) return;
            mb.m_EnableRunning = false;
            CallLife(mb, GetLife(mb).OnDisable);
        }

        internal static void OnEnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_GameObject == null || mb.m_GameObject.m_IsAsset) return;
            if (mb.m_Enabled) { if (mb.m_Awoken) Activate(mb); }
            else Deactivate(mb);
        }

        internal static void OnActiveChanged(GameObject go, bool now)
        {
            if (go.m_IsAsset) return;
            if (now) ActivateTree(go); else DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) Activate(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) ActivateTree(child.m_GameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                Deactivate(mb);
                Coroutines.StopAll(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) DeactivateTree(child.m_GameObject);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !Runnable(mb)) continue;
                    mb.m_Started = true;
                    any = true;
                    System.Collections.IEnumerator routine = CallLife(mb, GetLife(mb).Start) as System.Collections.IEnumerator;
                    if (routine != null) Coroutines.Start(mb, routine);
                }
                if (!any) break;
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f) s_TimedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); return; }
            Component c = obj as Component;
            if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) EndBehaviour(mb);
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            }
            obj.m_Destroyed = true;
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            if (!mb.m_GameObject.m_IsAsset)
            {
                Deactivate(mb);
                if (mb.m_Awoken) CallLife(mb, GetLife(mb).OnDestroy);
            }
            Coroutines.StopAll(mb);
            Invokes.Cancel(mb);
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (Transform t in go.m_Transform.GetComponentsInChildren<Transform>(true)) all.Add(t.m_GameObject);
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed) EndBehaviour(mb);
                }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(go.m_Transform);
            else RemoveRoot(go);
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
            }
        }

        static void FlushDestroys()
        {
            for (int guard = 0; s_PendingDestroy.Count > 0 && guard < 100; guard++)
            {
                List<Object> list = s_PendingDestroy;
                s_PendingDestroy = new List<Object>();
                foreach (Object o in list) DestroyNow(o);
            }
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            s_Roots.RemoveAll(go => go.m_Destroyed);
        }

        static void EndOfFrame()
        {
            if (s_TimedDestroy.Count > 0)
            {
                foreach (KeyValuePair<float, Object> kv in s_TimedDestroy.ToArray())
                    if (kv.Key <= Time.time) { s_TimedDestroy.Remove(kv); QueueDestroy(kv.Value, 0f); }
            }
            FlushDestroys();
            if (s_PendingLevel != null)
            {
                string level = s_PendingLevel;
                s_PendingLevel = null;
                LoadScene(level);
            }
            else if (s_PendingAsync != null)
            {
                s_AsyncFrames++;
                // The async load always takes two end-of-frame passes, reporting 0.5 and then 0.9
                // before the scene is built and the operation ends at 1, whereas Unity's timing
                // and progress follow the real loading work.
                s_PendingAsync.m_Progress = s_AsyncFrames == 1 ? 0.5f : 0.9f;
                if (s_AsyncFrames >= 2)
                {
                    AsyncOperation op = s_PendingAsync;
                    s_PendingAsync = null;
                    LoadScene(s_PendingAsyncLevel);
                    op.m_Progress = 1f;
                    op.m_IsDone = true;
                }
            }
        }

        // ---- levels and quitting ----

        static bool IsKnownLevel(string name)
        {
            if (name != null && s_Scenes.ContainsKey(name)) return true;
            Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        internal static void RequestLevel(string name)
        {
            if (IsKnownLevel(name)) s_PendingLevel = name;
        }

        internal static AsyncOperation RequestLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            if (!IsKnownLevel(name))
            {
                op.m_IsDone = true;
                return op;
            }
            s_PendingAsync = op;
            s_PendingAsyncLevel = name;
            s_AsyncFrames = 0;
            return op;
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            SendToAll("OnApplicationQuit", null);
        }
    }
}
