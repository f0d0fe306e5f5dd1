/*
 * Lets a prefab component call ObjectPoolManager.InstantiatePooled as an extension method.
 */
using UnityEngine;

public static class ComponentExtensions
{
	public static T InstantiatePooled<T>(this T prefab, Vector3 position, Quaternion rotation) where T : Component
	{
		return ObjectPoolManager.InstantiatePooled<T>(prefab, position, rotation);
	}
}
