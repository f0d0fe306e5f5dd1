/*
 * Provides hierarchy helpers: setting a layer on an object and all its descendants, merging
 * renderer and optionally collider bounds into one box, searching up the parents for a component,
 * and pooled destroy. CalculateBounds passes each included world box to Encapsulate. For world
 * space Encapsulate merges the box as it is; for local space it merges the box's eight corners
 * after moving them into the root's space.
 */
using UnityEngine;

public static class GameObjectExtensions
{
	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		Transform transform = gameObject.transform;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetLayerRecursively(layer);
		}
	}

	// Bounds of the renderers (and colliders) in the hierarchy, in world space or in the object's local space.
	// Unless includeDisabled, inactive objects, disabled components and objects on the "Disabled" layer are left out.
	public static Bounds CalculateBounds(this GameObject gameObject, Space space = Space.World, Vector3 padding = default(Vector3), bool includeColliders = false, bool includeDisabled = false)
	{
		Transform root = gameObject.transform;
		int disabledLayer = LayerMask.NameToLayer("Disabled");
		bool found = false;
		// If nothing qualifies, the result is a zero-size box at the root's position in world
		// space, or at the origin in local space.
		Bounds result = new Bounds(space == Space.World ? root.position : Vector3.zero, Vector3.zero);

		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(includeDisabled);
		for (int i = 0; i < renderers.Length; i++)
		{
			if (includeDisabled || (renderers[i].enabled && renderers[i].gameObject.layer != disabledLayer))
			{
				Encapsulate(ref result, ref found, renderers[i].bounds, root, space);
			}
		}

		if (includeColliders)
		{
			Collider[] colliders = gameObject.GetComponentsInChildren<Collider>(includeDisabled);
			for (int i = 0; i < colliders.Length; i++)
			{
				if (includeDisabled || (colliders[i].enabled && colliders[i].gameObject.layer != disabledLayer))
				{
					Encapsulate(ref result, ref found, colliders[i].bounds, root, space);
				}
			}
		}

		// Padding is added to the half-size, so a padding of (1,0,0) widens the box by 2 in x.
		result.extents += padding;
		return result;
	}

	private static void Encapsulate(ref Bounds result, ref bool found, Bounds worldBounds, Transform root, Space space)
	{
		if (space == Space.World)
		{
			if (found)
			{
				result.Encapsulate(worldBounds);
			}
			else
			{
				result = worldBounds;
			}
			found = true;
			return;
		}

		Vector3 min = worldBounds.min;
		Vector3 max = worldBounds.max;
		// Bits of corner pick each axis: bit 0 picks x, bit 1 y and bit 2 z, so corner 5 is
		// (max.x, min.y, max.z). A rotated root makes the local box larger than the object.
		for (int corner = 0; corner < 8; corner++)
		{
			Vector3 worldCorner = new Vector3(
				(corner & 1) == 0 ? min.x : max.x,
				(corner & 2) == 0 ? min.y : max.y,
				(corner & 4) == 0 ? min.z : max.z);
			Vector3 localCorner = root.InverseTransformPoint(worldCorner);
			if (found)
			{
				result.Encapsulate(localCorner);
			}
			else
			{
				result = new Bounds(localCorner, Vector3.zero);
			}
			found = true;
		}
	}

	public static T GetComponentInParents<T>(this GameObject gameObject, bool includeInactive) where T : Component
	{
		for (Transform transform = gameObject.transform; transform != null; transform = transform.parent)
		{
			// Without includeInactive, inactive levels are skipped, but the search still goes on
			// up to their parents.
			if (!includeInactive && !transform.gameObject.activeInHierarchy)
			{
				continue;
			}
			T component = transform.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	public static void DestroyPooled(this GameObject gameObject)
	{
		ObjectPoolManager.DestroyPooled(gameObject);
	}
}
