// Stand-in for Unity (UnityEngine.SceneManagement): scenes built by registered host builders, single and additive loads.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        Engine.SceneInfo Info => Engine.SceneOf(m_Handle);
        public int handle => m_Handle;
        public string name => Info?.name;
        public int buildIndex => Info?.buildIndex ?? -1;
        public bool isLoaded => Info?.loaded ?? false;
        /// <summary>
        /// Valid here only while loaded, so IsValid always gives the same answer as isLoaded,
        /// unlike Unity, which keeps the two apart and can report a scene as valid before it has
        /// finished loading.
        /// </summary>
        public bool IsValid() => Info != null && Info.loaded;
        public GameObject[] GetRootGameObjects() => Engine.RootsOf(m_Handle);
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => Engine.s_Loaded.Count;
        public static int sceneCountInBuildSettings => Engine.s_Registered.Count;
        public static Scene GetActiveScene() => new Scene(Engine.s_ActiveScene.handle);
        public static bool SetActiveScene(Scene scene)
        {
            var info = Engine.SceneOf(scene.handle);
            if (info == null || !info.loaded || info == Engine.s_DdolScene) return false;
            Engine.s_ActiveScene = info;
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(Engine.s_Loaded[index].handle);
        public static Scene GetSceneByName(string name) => new Scene(Engine.s_Loaded.Find(s => s.name == name)?.handle ?? 0);
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(Engine.s_Loaded.Find(s => s.buildIndex == buildIndex)?.handle ?? 0);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.RequestLoad(sceneName, -1, mode, false);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.RequestLoad(null, sceneBuildIndex, mode, false);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.RequestLoad(sceneName, -1, mode, true);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.RequestLoad(null, sceneBuildIndex, mode, true);

        internal static void RaiseLoaded(Scene s, LoadSceneMode mode)
        {
            try { sceneLoaded?.Invoke(s, mode); } catch (Exception e) { Debug.LogException(e); }
        }
        internal static void ClearEvents() => sceneLoaded = null;
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        internal sealed class SceneInfo { public int handle; public string name; public int buildIndex; public bool loaded; }
        internal sealed class SceneEntry { public string name; public int index; public Action build; }
        sealed class PendingLoad { public SceneEntry entry; public LoadSceneMode mode; public AsyncOperation op; public int frame; }

        static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
        internal static readonly List<SceneInfo> s_Loaded = new List<SceneInfo>();
        internal static readonly List<SceneEntry> s_Registered = new List<SceneEntry>();
        static readonly List<PendingLoad> s_PendingLoads = new List<PendingLoad>();
        internal static SceneInfo s_ActiveScene, s_DdolScene;
        static SceneInfo s_BuildScene;
        static int s_NextScene = 1;

        static Engine() => ResetScenes();

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            s_Registered.RemoveAll(o => o.name == name || o.index == buildIndex);
            s_Registered.Add(new SceneEntry { name = name, index = buildIndex, build = build });
        }

        internal static SceneInfo SceneOf(int handle) => s_Scenes.TryGetValue(handle, out var s) ? s : null;

        internal static GameObject[] RootsOf(int handle)
        {
            var l = new List<GameObject>();
            foreach (var go in s_Objects)
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_SceneHandle == handle) l.Add(go);
            return l.ToArray();
        }

        static SceneInfo NewScene(string name, int buildIndex)
        {
            var s = new SceneInfo { handle = s_NextScene++, name = name, buildIndex = buildIndex, loaded = true };
            s_Scenes[s.handle] = s;
            return s;
        }

        static void ResetScenes()
        {
            s_Scenes.Clear();
            s_Loaded.Clear();
            s_PendingLoads.Clear();
            s_BuildScene = s_DdolScene = null;
            s_ActiveScene = NewScene("Untitled", -1);
            s_Loaded.Add(s_ActiveScene);
            SceneManager.ClearEvents();
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null || go.m_IsAsset) return;
            if (go.m_Transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            s_DdolScene ??= NewScene("DontDestroyOnLoad", -1);
            go.m_SceneHandle = s_DdolScene.handle;
        }

        internal static AsyncOperation RequestLoad(string name, int index, LoadSceneMode mode, bool async)
        {
            var entry = s_Registered.Find(o => name != null ? o.name == name : o.index == index);
            if (entry == null)
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var p = new PendingLoad { entry = entry, mode = mode, op = async ? new AsyncOperation() : null, frame = Time.frameCount };
            s_PendingLoads.Add(p);
            return p.op;
        }

        static void ProcessSceneLoads()
        {
            foreach (var p in s_PendingLoads.ToArray())
            {
                if (p.op != null)
                {
                    if (p.frame >= Time.frameCount) continue;
                    if (!p.op.allowSceneActivation) { p.op.m_Progress = 0.9f; continue; }
                }
                s_PendingLoads.Remove(p);
                LoadNow(p.entry, p.mode);
                p.op?.Complete();
            }
        }

        static void LoadNow(SceneEntry entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in s_Loaded.ToArray())
                {
                    foreach (var go in RootsOf(s.handle)) DestroyTree(go);
                    s.loaded = false;
                    s_Loaded.Remove(s);
                }
                Time.s_LevelLoad = Time.s_Time;
            }
            var scene = NewScene(entry.name, entry.index);
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single) s_ActiveScene = scene;
            var prev = s_BuildScene;
            s_BuildScene = scene;
            BeginDefer();
            try { entry.build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                s_BuildScene = prev;
                EndDefer();
            }
            SceneManager.RaiseLoaded(new Scene(scene.handle), mode);
        }
    }
}
