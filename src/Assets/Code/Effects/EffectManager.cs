/*
 * Spawns an effect from whatever form the caller holds: a generic Unity object, an AttachedEffect,
 * a GameObject or an EffectDefinition. Each overload hands off to the EffectDefinition overload
 * when one is found, and only the GameObject overload instantiates directly. Null input returns
 * default(EffectInstance).
 */
using UnityEngine;

public class EffectManager : MonoBehaviour
{
	public static EffectInstance SpawnEffect(Object effectOrGameObject, Vector3 position, Quaternion rotation, Transform attach = null)
	{
		// Unity's overloaded comparison also treats destroyed objects as null here.
		if (null == effectOrGameObject)
		{
			return default(EffectInstance);
		}
		EffectDefinition effectDefinition = effectOrGameObject as EffectDefinition;
		if (effectDefinition != null)
		{
			return SpawnEffect(effectDefinition, position, rotation, attach);
		}
		// Anything that is neither type casts to null, so the GameObject overload returns a
		// default instance.
		GameObject obj = effectOrGameObject as GameObject;
		return SpawnEffect(obj, position, rotation, attach);
	}

	public static EffectInstance SpawnEffect(AttachedEffect attachedEffect, Vector3 position, Quaternion rotation, Transform attach = null)
	{
		if (null == attachedEffect)
		{
			return default(EffectInstance);
		}
		EffectDefinition component = attachedEffect.GetComponent<EffectDefinition>();
		if (component != null)
		{
			return SpawnEffect(component, position, rotation, attach);
		}
		return SpawnEffect(attachedEffect.gameObject, position, rotation, attach);
	}

	public static EffectInstance SpawnEffect(GameObject gameObject, Vector3 position, Quaternion rotation, Transform attach = null)
	{
		if (null == gameObject)
		{
			return default(EffectInstance);
		}
		EffectDefinition effectDefinition = gameObject.GetComponent<EffectDefinition>();
		if (effectDefinition != null)
		{
			return SpawnEffect(effectDefinition, position, rotation, attach);
		}
		EffectInstance result = default(EffectInstance);
		RecycleObject recycleObject = gameObject.GetComponent<RecycleObject>();
		// Uses the pool only when the object has a RecycleObject with pooled set; otherwise a
		// plain Instantiate clone.
		result.spawnObjectInstance = ((!(recycleObject != null) || !recycleObject.pooled) ? Object.Instantiate(gameObject, position, rotation) : ObjectPoolManager.InstantiatePooled(gameObject, position, rotation));
		// The attach target reaches the clone only through its AttachedEffect; without one, attach
		// is ignored.
		if (attach != null)
		{
			result.attachedEffectInstance = result.spawnObjectInstance.GetComponent<AttachedEffect>();
			if (result.attachedEffectInstance != null)
			{
				result.attachedEffectInstance.Attach(attach);
			}
		}
		return result;
	}

	public static EffectInstance SpawnEffect(EffectDefinition effect, Vector3 position, Quaternion rotation, Transform attach = null)
	{
		if (effect == null)
		{
			return default(EffectInstance);
		}
		return effect.SpawnEffect(position, rotation, attach);
	}
}
