/*
 * Keeps one continuous shake from HeroCamera alive while enabled. Each frame it copies the
 * inspector values into that shake so edits apply live. The shake fades out on disable or,
 * optionally, when the end podium sequence starts.
 */
using UnityEngine;

public class ContinuousCameraShakeEffect : MonoBehaviour
{
	public float amplitude;
	public float frequency;
	public bool endOnLevelEnd;

	public float fadeDuration = 1f;
	public bool startAutomatically = true;

	CameraShake.OneshotShake reference;

	void OnEnable()
	{
		if(startAutomatically)
			StartShake();
		if(endOnLevelEnd)
			SequencedStartPodium.onEndPodiumSequenceStarted += StopShake;
	}

	void OnDisable()
	{
		StopShake();
	}

	void StartShake()
	{
		// Ending the old shake first keeps a single handle per component.
		if (reference != null)
		{
			StopShake();
		}
		reference = HeroCamera.ShakeContinuous(amplitude, frequency);
	}

	void StopShake()
	{
		if (reference != null)
		{
			HeroCamera.StopContinuousShake(reference, fadeDuration);
			reference = null;
		}
	}

	void Update()
	{
		// The handle is null when no HeroCamera existed at start, so nothing is updated then.
		if (reference != null)
		{
			reference.amplitude = amplitude;
			reference.frequency = frequency;
			reference.fadeDuration = fadeDuration;
		}
	}
}
