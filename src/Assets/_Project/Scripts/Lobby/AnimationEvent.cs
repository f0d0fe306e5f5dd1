/*
 * Methods for the object's animation to call: one emits a particle burst, one plays a sound
 * effect, and one plays a footstep sound when one is set.
 */
using UnityEngine;

public class AnimationEvent : MonoBehaviour
{
	public ParticleSystem particles;

	public SoundEffectDefinition soundEffect;

	public SoundEffectDefinition footstepSound;

	private ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[1];

	private void Emit()
	{
		if (particles != null)
		{
			// Only the first burst is read into the one-element array, and the int Range excludes
			// its upper end, so min 2 and max 5 emits 2 to 4 particles.
			particles.emission.GetBursts(bursts);
			particles.Emit(UnityEngine.Random.Range(bursts[0].minCount, bursts[0].maxCount));
		}
	}

	private void PlaySound()
	{
		SoundEffectManager.Play(soundEffect, base.gameObject);
	}

	public void OnFootstep(int index)
	{
		if (footstepSound != null)
		{
			SoundEffectManager.Play(footstepSound, base.gameObject);
		}
	}
}
