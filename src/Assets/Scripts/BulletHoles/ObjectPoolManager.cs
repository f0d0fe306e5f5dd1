using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Queue-backed pool of plain objects made by a generator delegate. maxUsedAtOne counts objects
/// currently handed out: GetObject adds one, PutObject takes one away.
/// </summary>
public class Pool<T>
{
	public delegate T ObjectGenerator();
	
	private Queue<T> pool;
	private ObjectGenerator objectGenerator;
	
	private bool enablePooling = true;
	
	public bool debugUsage;
	public string debugName = "";
	
	private bool unexpectedGrowth;
	private int totalAllocated;
	private int maxUsedAtOne;

	public Pool(ObjectGenerator newObjectGenerator, int preallocate = 0)
	{
		if (newObjectGenerator == null)
		{
			throw new System.ArgumentNullException("objectGenerator");
		}
		
		pool = new Queue<T>(preallocate);
		objectGenerator = newObjectGenerator;
		debugName = typeof(T).ToString();
		Allocate(preallocate);
	}

	public T GetObject()
	{		
		// With pooling off, every call runs the generator and no counters move.
		if(enablePooling)
		{
			maxUsedAtOne++;
			
			if (pool.Count > 0)
			{
				return pool.Dequeue();
			}
			
			// The queue was empty, so this object is a fresh allocation beyond the preallocated
			// amount.
			totalAllocated++;
			unexpectedGrowth = true;
		}
		
		return objectGenerator();
	}
	
	~Pool()
	{
		// Usage is only reported from the finalizer, and only when debugUsage is set.
		if(debugUsage)
		{
			if(unexpectedGrowth)
			{
				Debug.Log("Pool has grown! " + debugName + " Total Allocated: " + totalAllocated);
				return;
			}
			else
			if(maxUsedAtOne < totalAllocated * 0.5f)
			{
				Debug.Log("Pool has over allocated! " + debugName + " Total Allocated: " + totalAllocated + " maxUsedAtOne: " + maxUsedAtOne);
				return;	
			}
		}
	}

	public void PutObject(T item)
	{
		if(enablePooling)
		{
			maxUsedAtOne--;
		
			pool.Enqueue(item);
		}
	}
	
	public void Allocate(int count)
	{
		// Both counters go up by count, then each PutObject takes one back off maxUsedAtOne.
		// Allocate(50) therefore leaves it unchanged while totalAllocated rises by 50.
		totalAllocated += count;
		maxUsedAtOne += count;
		
		for(int i = 0; i < count; i++)
		{
			PutObject(objectGenerator());
		}
	}
}

/// <summary>
/// Single scene-wide pool manager. The static entry points fall back to plain Instantiate/Destroy,
/// or log, when no instance exists.
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
	static bool createNewPoolsAtRunTime = true;
	static bool warnOnNoPool = false;
	
	private static bool applicationClosing = false;
	public static ObjectPoolManager instance
	{
		get
		{
			return internalInstance;
		}
	}
	private static ObjectPoolManager internalInstance = null;
	
	public static bool enablePooling = true;
	private static bool dontDestroyNonPooledObjects = true;
	private static bool debugPoolManager = false;

	public static bool InstanceExists()
	{
		return internalInstance != null;
	}
	
	// list of pools in the pool manager
	private List<ObjectPool> pools = new List<ObjectPool>(100);
	
	// Container object for holding all ObjectPool instances
	private Transform pooledInstances;
	
	private Dictionary<GameObject, ObjectPool> prefabToPool;
	private Dictionary<GameObject, ObjectPool> instanceToPool;


	void OnApplicationQuit() 
	{
		// Clearing the instance sends later static calls down the plain Destroy paths during
		// shutdown. The flag also stops EndOfLevelAutoPool from reclaiming objects.
		internalInstance = null;
		applicationClosing = true;	
	}
	
	public static Transform GetInstanceParent()
	{
		if(instance != null)
		{
			return instance.transform;
		}
		else
		{
			return null;
		}		
	}

	/// <summary>
	/// Returns number of prefabs in the pool's inactive list.
	/// </summary>
	public static int GetAvailableCount(GameObject prefab)
	{
		if(!enablePooling)
		{
			return 0;
		}
		else
		if(instance != null)
		{
			return instance.InternalGetAvailableCount(prefab);
		}
		
		Debug.LogError(typeof(ObjectPoolManager).Name + ".GetAvailableCount(): Could not get available count because " + typeof(ObjectPoolManager).Name + " is null.");
		return 0;
	}

	// returns how many objects are currently in use from a given prefab's pool
	public static int GetAllocatedCount(GameObject prefab)
	{
		if(!enablePooling)
		{
			return 0;
		}
		else
		if(instance != null)
		{
			return instance.InternalGetAllocatedCount(prefab);
		}			
		
		Debug.LogWarning(typeof(ObjectPoolManager).Name + ".GetAllocatedCount(): Could not get allocated count because " + typeof(ObjectPoolManager).Name + " is null.");
		return 0;
	}

	// pre allocates a bunch of instances. useful if you know up front how many instances are required and
	// you don't want objects popping in as your game runs.
	public static void PreAllocatePool(GameObject prefab, int count, bool cleanUpOnLevelEnd = false)
	{
		if(prefab == null)
		{
			return;
		}

		if(!enablePooling)
		{
			return;
		}
		else
		if(instance != null)
		{
			instance.InternalPreAllocatePool(prefab, count, cleanUpOnLevelEnd);
			return;
		}
		
		Debug.LogWarning(typeof(ObjectPoolManager).Name + ".PreAllocatePool(): Could not pre allocate because " + typeof(ObjectPoolManager).Name + " is null.");
	}
	
	// a typecast version of the function below. doesn't handle game objects because it needs to return
	// a component
	public static T InstantiatePooled<T>(T prefab, Vector3 position, Quaternion rotation)
		where T : Component
	{
		// Returns null when the pooled instance lacks a T component.
		if(prefab == null || prefab.gameObject == null)
		{
			return null;
		}
		
		var obj = InstantiatePooled(prefab.gameObject, position, rotation);
		
		if(obj != null)
		{
			return obj.GetComponent<T>();
		}
		else
		{
			return null;
		}
	}
	
	// the big function. similar to Unity's instantiate.
	public static GameObject InstantiatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		// pooling disabled or not playing, use a plain instantiate
		if(!enablePooling || !Application.isPlaying)
		{
			return (GameObject)GameObject.Instantiate(prefab, position, rotation);
		}
		else
		if(instance != null)
		{
			return instance.InternalCreate(prefab, position, rotation);
		}
		
		Debug.LogError(typeof(ObjectPoolManager).Name + ".Instantiate(): Could not create instance because " + typeof(ObjectPoolManager).Name + " is null.");
		return null;
	}
	
	public static GameObject InstantiatePooledChild(GameObject prefab, Transform parent, bool resetLocalTransform=false)
	{
		// Spawns at the parent's world pose before reparenting. resetLocalTransform then snaps it
		// to the parent's origin with unit scale.
		var obj = InstantiatePooled(prefab.gameObject, parent.position, parent.rotation);
		if (obj == null)
		{
			return null;
		}
		
		obj.transform.SetParent(parent);
		if (resetLocalTransform)
		{
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
		}
		
		return obj;
	}
	public static T InstantiatePooledChild<T>(T prefab, Transform parent, bool resetLocalTransform=false)
		where T : Component
	{
		var obj = InstantiatePooledChild(prefab.gameObject, parent, resetLocalTransform);
		if (obj == null)
		{
			return null;
		}
		
		return obj.GetComponent<T>();
	}
	public static T InstantiatePooledChild<T>(GameObject prefab, Transform parent, bool resetLocalTransform=false)
		where T : Component
	{
		var obj = InstantiatePooledChild(prefab, parent, resetLocalTransform);
		if (obj == null)
		{
			return null;
		}
		
		return obj.GetComponent<T>();
	}

	public static GameObject InstantiateChild(GameObject prefab, Transform parent, bool resetLocalTransform=false)
	{
		GameObject obj = Instantiate(prefab.gameObject, parent.position, parent.rotation, parent);
		if (obj == null)
		{
			return null;
		}

		obj.transform.SetParent(parent);
		if (resetLocalTransform)
		{
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
		}
		
		return obj;
	}
	public static T InstantiateChild<T>(T prefab, Transform parent, bool resetLocalTransform = false) 
		where T : Component
	{
		var obj = InstantiateChild(prefab.gameObject, parent, resetLocalTransform);
		if (obj == null)
		{
			return null;
		}
		
		return obj.GetComponent<T>();
	}
	public static T InstantiateChild<T>(GameObject prefab, Transform parent, bool resetLocalTransform = false) 
		where T : Component
	{
		var obj = InstantiateChild(prefab.gameObject, parent, resetLocalTransform);
		if (obj == null)
		{
			return null;
		}
		
		return obj.GetComponent<T>();
	}

	// non destroying destroy
	public static void SpeedPool(GameObject obj)
	{
		if(instance != null)
		{
			instance.InternalSpeedPool(obj);
		}
		else
		if(Application.isPlaying)
		{
			Destroy(obj);
		}
		else
		{
			DestroyImmediate(obj);
		}
	}


	/// <summary>
	/// If the object is being managed by the pool manager it gets recycled, otherwise
	/// it to a standard destroy. IMPORTANT: if you want to pool and object you need to use
	/// InstantiatePooled to create it.
	/// </summary>
	/// <param name="obj">Object to destroy/recycle</param>
	public static void DestroyPooled(GameObject obj)
	{
		if(instance != null)
		{
			instance.InternalDestroy(obj);
		}
		else
		if(Application.isPlaying)
		{
			Destroy(obj);
		}
		else
		{
			DestroyImmediate(obj);
		}
	}
	
	public static void DestroyPooled(GameObject obj, float delay, bool realtimeDelay = false)
	{
		if(instance != null)
		{
			if(delay > 0.0f)
			{
				// The delay runs as a coroutine on the manager. Without a manager this overload
				// does nothing: the object is neither pooled nor destroyed.
				instance.StartCoroutine(instance.InternalDestroy(obj, delay, realtimeDelay));
			}
			else
			{
				instance.InternalDestroy(obj);
			}
		}
	}


	/// <summary>
	/// Registers a pool for the given prefab, replacing any pool already registered for it.
	/// </summary>
	/// <param name="pool">ObjectPool being added.</param>
	public static void AddPool(ObjectPool pool, GameObject prefab)
	{		
		if(instance != null)
		{
			instance.prefabToPool[prefab] = pool;
		}
	}
	
	void Awake()
	{
		// Any later manager destroys itself, so the first one keeps the dictionaries and the
		// static instance.
		if (internalInstance != null)
		{
			DestroyImmediate(this.gameObject);
			return;
		}

		internalInstance = this;
		
		// create dictionaries
		prefabToPool = new Dictionary<GameObject, ObjectPool>(100);
		instanceToPool = new Dictionary<GameObject, ObjectPool>(100);

		pooledInstances = new GameObject("PooledInstances").transform;
		pooledInstances.parent = transform;
	}
	
	static ObjectPool GetPool()
	{
		return new ObjectPool();
	}
	
	/// <summary>
	/// Field initializer: every manager instance preallocates 50 ObjectPool shells. CreatePool
	/// draws from these, so early pools allocate no new ObjectPool.
	/// </summary>
	Pool<ObjectPool> poolPool = new Pool<ObjectPool>(GetPool,50);
	
	// creates a new object pool
	private ObjectPool CreatePool(GameObject prefab)
	{
		if (prefab == null)
		{
			Debug.LogWarning("ObjectPoolManager.CreatePool(): Trying to instantiate a null prefab.");
		}

		if (debugPoolManager)
		{
			Debug.Log("ObjectPoolManager.CreatePool() pool created for " + prefab.name);
		}

		var pool = poolPool.GetObject();
		pool.GameObject = new GameObject("Pool");
		pool.Transform = pool.GameObject.transform;
		pool.Prefab = prefab;
		
		return pool;		
	}
	
	private int InternalGetAvailableCount(GameObject prefab)
	{
		if (!prefabToPool.ContainsKey(prefab))
		{
			return 0;
		}
		
		return prefabToPool[prefab].Count;
	}
	
	private int InternalGetAllocatedCount(GameObject prefab)
	{
		if (!prefabToPool.ContainsKey(prefab))
		{
			return 0;
		}

		return prefabToPool[prefab].InstanciatedCount;
	}
	
	/// <summary>
	/// Pre allocate pool for a given prefab with a specified number of instances.
	/// </summary>
	/// <param name="prefab">Prefab used to instantiate instances.</param>
	/// <param name="count">The number of instances to add to the pool.</param>	
	private void InternalPreAllocatePool(GameObject prefab, int count, bool cleanUpOnLevelEnd=false)
	{
		ObjectPool pool;
		// Pools made here go into pools, so CleanUpOnEndLevel reaches them.
		if (!prefabToPool.ContainsKey(prefab))
		{
			pool = CreatePool(prefab);
			pool.GameObject.transform.parent = GetInstanceParent();
			pool.Transform.localPosition = Vector3.zero;
			
			prefabToPool[prefab] = pool;
			
			pools.Add(pool);
		}
		else
		{
			pool = prefabToPool[prefab];
		}
		
		pool.PreAllocate(prefab, count, cleanUpOnLevelEnd);
	}
	
	/// <summary>
	/// Takes an object from the pool or allocates an extra one if there aren't any waiting for use.
	/// Call this as you would call Instantiate using it either directly to create one, or in a loop
	/// to preallocate multiples.
	/// </summary>
	/// <returns>Instance from the pool, or an newly created one if there aren't any.</returns>
	/// <param name="prefab">Prefab the object is to be instanciated from.</param>
	/// <param name="position">Position the object is to appear in the game.</param>
	/// <param name="rotation">Rotation to apply to the object.</param>
	private GameObject InternalCreate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		ObjectPool pool;
		
		if (!prefabToPool.ContainsKey(prefab))
		{
			// Pools made here are mapped but not added to pools, so EndOfLevelAutoPool's cleanup
			// loop skips them.
			if (createNewPoolsAtRunTime)
			{
				pool = CreatePool(prefab);
				pool.Transform.parent = GetInstanceParent();
			
				prefabToPool[prefab] = pool;
			}
			else
			{
				if (warnOnNoPool)
				{
					Debug.LogWarning(GetType().Name + "InternalCreate(): Creating non pooled object. prefab: " + prefab.name);
				}
				
				return (GameObject)GameObject.Instantiate(prefab, position, rotation);
			}
		}
		else
		{
			pool = prefabToPool[prefab];
		}
		
		GameObject instance = pool.InstantiatePooled(position, rotation, pooledInstances);
		
		// Add throws on a duplicate key. An instance must leave instanceToPool (see
		// InternalDestroy/InternalSpeedPool) before its pool hands it out again.
		instanceToPool.Add(instance, pool);
		
		return instance;
	}

	/// <summary>
	/// This is the non destroying destroy. Most times when you want to destory an object vanish from the
	/// game, but remain in memory so it doesn't incur any allocations.
	/// </summary>
	/// <param name="obj">Object to recycle.</param>
	private void InternalSpeedPool(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		
		// If the pool manager is disabled just run standard destory code
		if(!enablePooling)
		{
			Destroy(obj);
			return;
		}
		
		if (instanceToPool.ContainsKey(obj))
		{
			if (debugPoolManager)
			{
				Debug.Log("Recyling object " + obj.name);
			}
		
			ObjectPool pool = instanceToPool[obj];
		
			// Removed before recycling, so the pool can hand this instance out again without
			// breaking the Add in InternalCreate.
			instanceToPool.Remove(obj);	
		
			pool.SpeedRecycle(obj);
			
			return;
		}
		
		if(debugPoolManager)
		{
			Debug.LogError(GetType().Name + ".InternalDestroy(): Destroying non-pooled object " + obj.name + ".");
		}
		
		// dontDestroyNonPooledObjects is never changed here. With it set, non-pooled objects are
		// always hidden and unparented rather than destroyed.
		if(debugPoolManager || dontDestroyNonPooledObjects)
		{
			obj.SetActive(false);
			obj.transform.parent = null;
		}
		else
		{			
			Destroy(obj);
		}
	}

	/// <summary>
	/// This code should get called whenever the object you're calling would ordinarily be destroyed.
	/// If the object is being managed by the pooling code, it gets put back in its pool. Otherwise it is
	/// deactivated and unparented, or destroyed.
	/// </summary>
	/// <param name="obj">Object to be put in the pool (or destroyed).</param>
	private void InternalDestroy(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		
		// If the pool manager is disabled just run standard destory code
		if(!enablePooling)
		{
			Destroy(obj);
			return;
		}
		
		if (instanceToPool.ContainsKey(obj))
		{
			if (debugPoolManager)
			{
				Debug.Log("Recyling object " + obj.name);
			}
		
			ObjectPool pool = instanceToPool[obj];
		
			instanceToPool.Remove(obj);	
		
			pool.Recycle(obj, true);
			
			return;
		}
		else
		if(obj.transform.parent == gameObject.transform)
		{
			if(!obj.activeSelf || obj.layer == LayerManager.disabledLayer)
			{
				Debug.LogWarning("Object already pooled! " + obj.name + ".");
				
				return;
			}
		}
		
		if(debugPoolManager)
		{
			Debug.LogWarning(GetType().Name + ".InternalDestroy(): Destroying non-pooled object " + obj.name + ".");
		}
		
		if(debugPoolManager || dontDestroyNonPooledObjects)
		{
			obj.transform.parent = null;
			obj.SetActive(false);
		}
		else
		{			
			Destroy(obj);
		}
	}
	
	private IEnumerator InternalDestroy(GameObject obj, float delay, bool realtimeDelay = false)
	{
		if(realtimeDelay)
		{
			// Unscaled time keeps the countdown running while timeScale is 0. The check runs once
			// per frame, so the real delay rounds up to a whole frame.
			while(delay > 0.0f)
			{
				delay -= Time.unscaledDeltaTime;
				yield return null;			
			}
		}
		else
		{
			while(delay > 0.0f)
			{
				delay -= Time.deltaTime;
				yield return null;			
			}
		}
		
		InternalDestroy(obj);
	}
	
	public static void EndOfLevelAutoPool()
	{
		var ins = instance;
		if (ins == null)
		{
			return;
		}
		
		if(ins.instanceToPool != null && !applicationClosing && Application.isPlaying)
		{
			// Keys are copied first because InternalDestroy removes entries, and changing a
			// Dictionary while enumerating it throws.
			GameObject[] array = new GameObject[ins.instanceToPool.Keys.Count];
			ins.instanceToPool.Keys.CopyTo(array, 0);
			
			for(int i = 0; i < array.Length; i++)
			{
				var obj = array[i];
				
				// A destroyed Unity object compares equal to null but can still be a key, so those
				// entries are skipped.
				if(obj != null && ins.instanceToPool.ContainsKey(obj) && ins.instanceToPool[obj] != null)
				{		
					if(ins.instanceToPool[obj].reclaimOnPoolDisable)
					{
						bool objActiveSelf = obj.activeSelf;
						
						obj.transform.parent = null;
						// Activated for the message, then restored. The object stays active only
						// if it was active before and the receiver left it active.
						obj.SetActive(true);
						obj.SendMessage("OnEndOfLevelAutoPool", SendMessageOptions.DontRequireReceiver);
						obj.SetActive(obj.activeSelf & objActiveSelf);
						
						// The OnEndOfLevelAutoPool receiver may already have returned the object,
						// so membership is checked again before destroying.
						if(ins.instanceToPool.ContainsKey(obj))
						{
							ins.InternalDestroy(obj);
						}
					}
				}
			}
		}
		
		for(int i = 0; i < ins.pools.Count; i++)
		{
			ins.pools[i].CleanUpOnEndLevel();
		}
	}
	
	public void OnDestroy()
	{
		if(debugPoolManager)
		{
			for(int i = 0; i < pools.Count; i++)
			{
				if(pools[i] != null)
				{
					pools[i].LogUseage();
				}
			}
		}
	}
}
