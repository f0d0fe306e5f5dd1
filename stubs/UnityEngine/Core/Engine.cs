// Stand-in for Unity (UnityEngine): the host API (Engine) and the player loop with the object lifecycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal interface IEngineTick { void EngineTick(); }

    public static partial class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Component> s_Update = new List<Component>(), s_Late = new List<Component>(), s_Fixed = new List<Component>(), s_Tick = new List<Component>();
        static readonly List<Component> s_PendingStart = new List<Component>(), s_Deferred = new List<Component>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<(Object obj, double at)> s_TimedDestroys = new List<(Object, double)>();
        static int s_DeferDepth;
        internal static int s_PrefabDepth;

        public static bool IsEditor { get; set; }
        public static bool IsDebugBuild { get; set; }
        public static Action<LogType, string> LogHandler { get; set; }
        public static bool QuitRequested { get; set; }
        public static string Version { get; set; } = "1.0.0";
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string DataPath { get; set; } = Environment.GetEnvironmentVariable("MAJORMAYHEM_DATA_PATH") is string p && p.Length > 0
            ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "MajorMayhem");

        // ---------------- host API ----------------
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            ProcessSceneLoads();
            RunStarts();
            FixedSteps();
            RunStarts();
            CallAll(s_Update, m => m.Update);
            RunCoroutines(PhaseUpdate);
            RunInvokes();
            foreach (var c in s_Tick.ToArray())
                if (c.m_EnabledState && !c.m_Destroyed)
                    try { ((IEngineTick)c).EngineTick(); } catch (Exception e) { Debug.LogException(e, c); }
            CallAll(s_Late, m => m.LateUpdate);
            Camera.RenderAll();
            RunCoroutines(PhaseEnd);
            // Queued destroys are carried out here, after rendering and after the end-of-frame
            // coroutines; Unity finishes them before rendering.
            ProcessDestroys();
            Input.EndFrame();
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (double t = 0; t < seconds - 1e-6; t += deltaTime) Step(deltaTime);
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds, float deltaTime = 1f / 60f)
        {
            for (double t = 0; t < maxSeconds - 1e-6; t += deltaTime)
            {
                if (done()) return true;
                Step(deltaTime);
            }
            return done();
        }

        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyTree(go);
            foreach (var l in new[] { s_Components, s_Update, s_Late, s_Fixed, s_Tick, s_PendingStart, s_Deferred }) l.Clear();
            s_Objects.Clear();
            s_DestroyQueue.Clear();
            s_TimedDestroys.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DeferDepth = s_PrefabDepth = 0;
            ResetScenes();
            Time.Reset();
            Input.Reset();
            Physics.ResetState();
            QuitRequested = false;
            Application.s_Focused = true;
        }

        public static void Build(Action build)
        {
            BeginDefer();
            try { build(); }
            finally { EndDefer(); }
        }

        public static GameObject CreatePrefab(string name, Action<GameObject> build)
        {
            s_PrefabDepth++;
            try
            {
                var root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally { s_PrefabDepth--; }
        }

        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);
        public static void ReloadPlayerPrefs() => PlayerPrefs.Forget();
        public static void SetTouches(params Touch[] touches) => Input.s_Touches = touches ?? new Touch[0];
        public static void SetMouse(Vector2 position, bool leftButtonDown)
        {
            Input.s_MousePosition = new Vector3(position.x, position.y, 0f);
            Input.s_MousePresent = true;
            SetKey(KeyCode.Mouse0, leftButtonDown);
        }
        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
        public static void SetAxis(string axisName, float value) => Input.s_Axes[axisName] = value;
        public static void SetScreen(int width, int height, float dpi) { Screen.s_Width = width; Screen.s_Height = height; Screen.s_Dpi = dpi; }
        public static void SetQualityNames(params string[] names)
        {
            QualitySettings.s_Names = names;
            QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel());
        }

        public static void Pause(bool paused)
        {
            if (paused)
            {
                Application.s_Focused = false;
                SendToAll(m => m.OnApplicationFocus, false);
                SendToAll(m => m.OnApplicationPause, true);
            }
            else
            {
                SendToAll(m => m.OnApplicationPause, false);
                Application.s_Focused = true;
                SendToAll(m => m.OnApplicationFocus, true);
            }
        }

        public static void Quit()
        {
            SendToAll(m => m.OnApplicationQuit, null);
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        static void SendToAll(Func<Messages, MethodInfo> select, object arg)
        {
            foreach (var c in s_Components.ToArray())
                if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy && select(c.Msgs) != null)
                    Messages.Call(c, select(c.Msgs), arg == null ? null : new[] { arg });
        }

        // ---------------- queries used by other parts ----------------
        internal static IEnumerable<T> LiveComponents<T>()
        {
            for (int i = 0; i < s_Components.Count; i++)
            {
                var c = s_Components[i];
                if (c is T t && !c.m_Destroyed && c.m_GameObject.activeInHierarchy) yield return t;
            }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject))
            {
                foreach (var go in LiveObjects()) if (includeInactive || go.activeInHierarchy) yield return go;
                yield break;
            }
            foreach (var c in s_Components.ToArray())
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactive || c.m_GameObject.activeInHierarchy)) yield return c;
        }

        // ---------------- lifecycle ----------------
        internal static void RegisterObject(GameObject go)
        {
            if (go.m_IsAsset) return;
            go.m_SceneHandle = (s_BuildScene ?? s_ActiveScene).handle;
            s_Objects.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            if (c.m_GameObject.m_IsAsset) return;
            s_Components.Add(c);
            var m = c.Msgs;
            if (m.Update != null) s_Update.Add(c);
            if (m.LateUpdate != null) s_Late.Add(c);
            if (m.FixedUpdate != null) s_Fixed.Add(c);
            if (c is IEngineTick) s_Tick.Add(c);
            if (s_DeferDepth > 0) { c.m_Pending = true; s_Deferred.Add(c); }
            else Sync(c);
        }

        internal static void BeginDefer() => s_DeferDepth++;
        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            var list = s_Deferred.ToArray();
            s_Deferred.Clear();
            foreach (var c in list) { c.m_Pending = false; Sync(c); }
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity and enabled flag.
        internal static void Sync(Component c)
        {
            if (c.m_Pending || c.m_Destroyed || c is Transform) return;
            var go = c.m_GameObject;
            if (go.m_IsAsset || go.m_Destroying) return;
            if (!c.m_Awoken && go.activeInHierarchy)
            {
                c.m_Awoken = true;
                Messages.Call(c, c.Msgs.Awake);
                if (c.m_Destroyed || go.m_Destroying) return;
            }
            bool want = go.activeInHierarchy && c.WantsEnabled;
            if (want && !c.m_EnabledState)
            {
                c.m_EnabledState = true;
                if (!c.m_StartQueued) { c.m_StartQueued = true; s_PendingStart.Add(c); }
                Messages.Call(c, c.Msgs.OnEnable);
            }
            else if (!want && c.m_EnabledState)
            {
                c.m_EnabledState = false;
                Messages.Call(c, c.Msgs.OnDisable);
            }
            if (!go.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb, null);
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) Sync(c);
            foreach (var t in go.m_Transform.m_Children.ToArray()) SyncTree(t.m_GameObject);
        }

        internal static void AwakeScriptable(ScriptableObject so)
        {
            var m = Messages.Of(so.GetType());
            Messages.Call(so, m.Awake);
            Messages.Call(so, m.OnEnable);
        }

        static void RunStarts()
        {
            if (s_PendingStart.Count == 0) return;
            var list = s_PendingStart.ToArray();
            s_PendingStart.Clear();
            foreach (var c in list)
            {
                if (c.m_Destroyed) continue;
                if (!c.m_EnabledState) { s_PendingStart.Add(c); continue; }
                c.m_Started = true;
                Messages.Call(c, c.Msgs.Start);
            }
        }

        static void CallAll(List<Component> list, Func<Messages, MethodInfo> select)
        {
            foreach (var c in list.ToArray())
                if (c.m_Started && c.m_EnabledState && !c.m_Destroyed) Messages.Call(c, select(c.Msgs));
        }

        static void FixedSteps()
        {
            float step = Time.fixedDeltaTime;
            if (step <= 0f) return;
            Time.s_InFixed = true;
            try
            {
                while (Time.s_FixedTime + step <= Time.s_Time + 1e-6)
                {
                    Time.s_FixedTime += step;
                    CallAll(s_Fixed, m => m.FixedUpdate);
                    Physics.Simulate(step);
                    RunCoroutines(PhaseFixed);
                }
            }
            finally { Time.s_InFixed = false; }
        }

        // ---------------- destruction ----------------
        internal static void QueueDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            if (t > 0f) { s_TimedDestroys.Add((obj, Time.s_Time + t)); return; }
            if (obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            s_DestroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
                if (s_TimedDestroys[i].at <= Time.s_Time + 1e-6) { QueueDestroy(s_TimedDestroys[i].obj, 0f); s_TimedDestroys.RemoveAt(i); }
            for (int guard = 0; s_DestroyQueue.Count > 0 && guard < 100; guard++)
            {
                var list = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            s_Objects.RemoveAll(o => o.m_Destroyed);
            foreach (var l in new[] { s_Components, s_Update, s_Late, s_Fixed, s_Tick, s_PendingStart }) l.RemoveAll(c => c.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            s_Invokes.RemoveAll(i => i.dead);
        }

        internal static void DestroyNow(Object obj, bool allowDestroyingAssets = false)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.m_IsAsset && !allowDestroyingAssets && s_PrefabDepth == 0) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
                    DestroyTree(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    if (c.m_EnabledState) { c.m_EnabledState = false; Messages.Call(c, c.Msgs.OnDisable); }
                    if (c.m_Awoken) Messages.Call(c, c.Msgs.OnDestroy);
                    Kill(c);
                    c.m_GameObject.m_Components.Remove(c);
                    break;
                case ScriptableObject so:
                    Messages.Call(so, Messages.Of(so.GetType()).OnDisable);
                    Messages.Call(so, Messages.Of(so.GetType()).OnDestroy);
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject root)
        {
            var all = new List<GameObject>();
            Collect(root.m_Transform, all);
            foreach (var g in all) g.m_Destroying = true;
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c.m_EnabledState && !c.m_Destroyed) { c.m_EnabledState = false; Messages.Call(c, c.Msgs.OnDisable); }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed) Messages.Call(c, c.Msgs.OnDestroy);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components) Kill(c);
                g.m_Destroyed = true;
            }
            root.m_Transform.Attach(null);
        }

        static void Collect(Transform t, List<GameObject> all)
        {
            all.Add(t.m_GameObject);
            foreach (var c in t.m_Children) Collect(c, all);
        }

        static void Kill(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb) { StopCoroutines(mb, null); CancelInvoke(mb, null); }
        }
    }
}
