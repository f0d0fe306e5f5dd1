/*
 * Caches FindWithTag results per tag. A null result, or an entry whose object has been destroyed,
 * is looked up again on the next call. AquireCachedObjects fills the cache for several tags ahead
 * of use.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CachedUniqueTagObjectMap
{
	private static Dictionary<string, GameObject> cachedObjects = new Dictionary<string, GameObject>();

	public static GameObject GetObject(string tag)
	{
		GameObject cached;
		if (cachedObjects.TryGetValue(tag, out cached) && cached != null)
		{
			return cached;
		}
		cached = GameObject.FindWithTag(tag);
		cachedObjects[tag] = cached;
		return cached;
	}

	public static void AquireCachedObjects(string[] tags)
	{
		for (int i = 0; i < tags.Length; i++)
		{
			GetObject(tags[i]);
		}
	}
}
