/*
 * Plays a configured bundle of one-shot effects at a point: sounds, particle bursts on shared
 * particle systems, camera shake, screen flash or damage effects on the hero camera, and optional
 * spawned objects. The Transform overload forwards the transform's position and rotation and also
 * uses the transform as the attach parent. The returned EffectInstance carries whatever was
 * spawned.
 */
using UnityEngine;

public class EffectDefinition : MonoBehaviour
{
	public SoundEffectDefinition[] soundEffects;

	public ParticleSpawnParameters[] particleEffects;

	public CameraShakeEffect cameraShake;

	public ScreenFlashEffect screenFlashEffect;

	public AttachedEffect attachedEffect;

	public DamageVignette damageScreenEffect;

	public GameObject spawnObject;

	/// <summary>
	/// Chooses ObjectPoolManager over Object.Instantiate for both attachedEffect and spawnObject.
	/// </summary>
	public bool pooled = true;

	public bool screenFlash = false;

	public bool damageScreen = false;

	public EffectInstance SpawnEffect(Transform position)
	{
		return SpawnEffect(position.position, position.rotation, position);
	}

	public EffectInstance SpawnEffect(Vector3 position, Quaternion rotation, Transform attachParent = null)
	{
		// Fields stay at their defaults when the matching prefab is null.
		EffectInstance result = default(EffectInstance);
		for (int i = 0; i < soundEffects.Length; i++)
		{
			// With an attach parent, sounds are played on its GameObject; otherwise they are
			// played at the fixed point.
			if (attachParent != null)
			{
				SoundEffectManager.Play(soundEffects[i], attachParent.gameObject);
			}
			else
			{
				SoundEffectManager.Play(soundEffects[i], position);
			}
		}
		for (int j = 0; j < particleEffects.Length; j++)
		{
			ParticleSpawnParameters particleSpawnParameters = particleEffects[j];
			ParticleSystem sharedParticleEffect = SharedParticleManager.GetSharedParticleEffect(particleSpawnParameters.sharedParticleSystem.gameObject);
			// The particle system is shared, so its transform is saved, moved to emit at the
			// offset pose, then put back so other users see it unchanged. The position offset is
			// added in world space and is not rotated, while the rotation offset is applied before
			// the spawn rotation.
			Vector3 position2 = sharedParticleEffect.transform.position;
			Quaternion rotation2 = sharedParticleEffect.transform.rotation;
			sharedParticleEffect.transform.position = particleSpawnParameters.offsetPosition + position;
			sharedParticleEffect.transform.rotation = Quaternion.Euler(particleSpawnParameters.offsetRotation) * rotation;
			sharedParticleEffect.Emit(particleSpawnParameters.emitCount.RandomRangeInt());
			sharedParticleEffect.transform.position = position2;
			sharedParticleEffect.transform.rotation = rotation2;
		}
		if (cameraShake != null)
		{
			cameraShake.ShakeOneshot(position);
		}
		if (screenFlash)
		{
			HeroCamera.StartFlashScreenEffect();
		}
		if (damageScreen)
		{
			HeroCamera.StartDamageScreenEffect();
		}
		if (attachedEffect != null)
		{
			result.attachedEffectInstance = ((!pooled) ? Object.Instantiate(attachedEffect, position, rotation) : ObjectPoolManager.InstantiatePooled(attachedEffect, position, rotation));
			// Only the attached effect is parented; spawnObject stays where it was spawned.
			if (attachParent != null)
			{
				result.attachedEffectInstance.Attach(attachParent);
			}
		}
		if (spawnObject != null)
		{
			result.spawnObjectInstance = ((!pooled) ? Object.Instantiate(spawnObject, position, rotation) : ObjectPoolManager.InstantiatePooled(spawnObject, position, rotation));
		}
		return result;
	}
}
