/*
 * Holds what one played effect leaves in the scene: its attached effect and its spawned object.
 */
using UnityEngine;

public struct EffectInstance
{
	public AttachedEffect attachedEffectInstance;

	public GameObject spawnObjectInstance;
}
