/*
 * Spawns a configured list of prefabs at startup, reusing tagged or singleton objects instead of
 * duplicating them, then signals registered listeners that loading is done. The first controller
 * to wake survives scene loads and keeps the singleton map and tag list. Controllers that wake
 * later hand their own list to that one. Awake does the spawning and tag caching, and Start
 * triggers PostLoad, which fires onPostLoad before onPostLoad2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InitialisationController : MonoBehaviour {
    public List<InitialisationParameters> initialisationOrder = new List<InitialisationParameters>();
    public List<string> cacheTags = new List<string>();
    private List<string> cacheTagsList = new List<string>();
    /// <summary>
    /// Static, so every controller shares it; each Awake clears it and PostLoad sets it, so it is
    /// true only between a PostLoad and the next controller's Awake.
    /// </summary>
    private static bool postLoadingCalled = false;
    private Dictionary<GameObject, GameObject> singletons = new Dictionary<GameObject, GameObject>();
    #region Static Type
    private static InitialisationController instance;
    private static event Action onPostLoad;
    private static event Action onPostLoad2;
    public static bool PostLoadingCalled {
        get {
            return postLoadingCalled;
        }
    }
    /// <summary>
    /// A handler registered after PostLoad has run is called once straight away and also stays
    /// subscribed for later PostLoad calls.
    /// </summary>
    public static void RegisterPostLoadMessageObject(Action postLoad) {
        onPostLoad += postLoad;
        if (postLoadingCalled == true) {
            postLoad.Invoke();
        }
    }

    public static void RegisterPostLoadMessageObject2(Action postLoad) {
        onPostLoad2 += postLoad;
        if (postLoadingCalled == true) {
            postLoad.Invoke();
        }
    }
    public static void UnregisterPostLoadMessageObject(Action postLoad) {
        onPostLoad -= postLoad;
    }
    public static void UnregisterPostLoadMessageObject2(Action postLoad) {
        onPostLoad2 -= postLoad;
    }
    #endregion

    /// <summary>
    /// Each entry is resolved in turn: a cached uniquely tagged object, then a singleton already
    /// spawned from the same prefab, then a fresh instance if activated. Entries still unresolved
    /// keep a null Instance.
    /// </summary>
    private void SpawnPrefabs(List<InitialisationParameters> parameterList) {
        for (int i = 0; i < parameterList.Count; ++i) {
            InitialisationParameters parameters = parameterList[i];
            if (parameters.prefab == null) {
                Debug.LogError("parameters.prefab == null cannot instantiate.");
                continue;
            }
            if (parameters.Instance == null && parameters.uniquelyTagged) {
                parameters.Instance = CachedUniqueTagObjectMap.GetObject(parameters.prefab.tag);
            }
            if (parameters.Instance == null && parameters.singleton) {
                if (singletons.ContainsKey(parameters.prefab)) {
                    parameters.Instance = singletons[parameters.prefab];
                }
            }
            if (parameters.Instance == null && parameters.activated) {
                parameters.Instantiate();
                // Singletons are parented under this persistent controller, so they survive scene
                // loads with it.
                if (parameters.singleton) {
                    singletons.Add(parameters.prefab, parameters.Instance);
                    parameters.Instance.gameObject.transform.parent = transform;
                    parameters.Instance.gameObject.transform.localPosition = Vector3.zero;
                }
            }
            if (parameters.uniquelyTagged && parameters.Instance != null && !cacheTagsList.Contains(parameters.Instance.tag)) {
                cacheTagsList.Add(parameters.Instance.tag);
            }
            // parameters is a copy of the struct, so the resolved Instance must be written back
            // for the list to keep it.
            parameterList[i] = parameters;
        }
    }

    public void Awake() {
        this.transform.position = Vector3.zero;
        // A later controller, e.g. one in a newly loaded scene, does not take over. Its entries
        // are spawned through the first instance, so that instance's singleton map and tag list
        // are shared, and then this Awake stops.
        if (instance != null && instance != this) {
            postLoadingCalled = false;
            instance.SpawnPrefabs(initialisationOrder);
            CachedUniqueTagObjectMap.AquireCachedObjects(instance.cacheTagsList.ToArray());
            return;
        }
        instance = this;
        // Keeps the instance, and the singletons parented to it, across scene loads.
        DontDestroyOnLoad(this.gameObject);
        postLoadingCalled = false;
        if (cacheTags != null && cacheTags.Count > 0) {
            cacheTagsList.AddRange(cacheTags);
        }
        SpawnPrefabs(initialisationOrder);
        CachedUniqueTagObjectMap.AquireCachedObjects(cacheTagsList.ToArray());
    }

    private void Start() {
        // Later controllers still trigger PostLoad, so listeners are signalled again after each
        // such controller's Awake.
        if (instance != null && instance != this) {
            instance.PostLoad();
            return;
        }
        this.PostLoad();
    }

    private void PostLoad() {
        postLoadingCalled = true;
        if (onPostLoad != null) {
            onPostLoad.Invoke();
        }
        if (onPostLoad2 != null) {
            onPostLoad2.Invoke();
        }
    }

    [ContextMenu("RemoveNullEntries")]
    public void RemoveNullEntries() {
        // Iterates backwards so RemoveAt does not shift entries not yet checked.
        for (int i = initialisationOrder.Count - 1; i >= 0; --i) {
            if (initialisationOrder[i].prefab == null) {
                initialisationOrder.RemoveAt(i);
            }
        }
        for(int i = cacheTags.Count - 1; i >= 0; --i) {
            if(string.IsNullOrEmpty(cacheTags[i])) {
                cacheTags.RemoveAt(i);
            }
        }
    }
}

[Serializable]
public struct InitialisationParameters {
    public GameObject prefab;
    public bool uniquelyTagged;
    public bool singleton;
    public bool activated;
    private GameObject instance;
    /// <summary>
    /// For uniquely tagged entries the getter falls back to the tag cache and stores the result, so
    /// later reads skip the lookup.
    /// </summary>
    public GameObject Instance {
        get {
            if (instance == null && uniquelyTagged) {
                instance = CachedUniqueTagObjectMap.GetObject(prefab.tag);
            }
            return instance;
        }
        set {
            instance = value;
        }
    }
    /// <summary>
    /// Spawns at the origin with no rotation; SpawnPrefabs reparents singletons afterwards.
    /// </summary>
    public void Instantiate() {
        instance = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
    }
}
