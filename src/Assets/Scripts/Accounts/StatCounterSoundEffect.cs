using UnityEngine;

public class StatCounterSoundEffect : MonoBehaviour 
{
	public SoundEffectDefinition soundDefinition;

	float lastPlayTime;
	public float playInterval = 0.05f;
	StatDisplayBase display;

	void OnEnable()
	{
		if (display == null)			
			display = GetComponent<StatDisplayBase>();

		if (display != null)			
			display.onDisplayChanged += OnDisplayChanged;

		// Reset the clip selection on SoundDefinition so we don't pick up where we left off in the sequential
		// list of clips.
		SoundEffectDefinition.ResetClipSelection(soundDefinition);
	}

	void OnDisable()
	{
		if (display != null)
			display.onDisplayChanged -= OnDisplayChanged;
	}

	private void OnDisplayChanged(float newValue, float previousValue, float targetValue)
	{
		if (previousValue == targetValue)
		{
			// Reset the clip selection on SoundDefinition so we stay in sequence with the display changing. If the display doesn't change
			// but we ask to play the sound we should hear the first clip in the list.
			SoundEffectDefinition.ResetClipSelection(soundDefinition);
			return;
		}

		// play interval doesn't need to be very long (maybe a frame) just enough to prevent a large number of instances from being played
		// but while still keeping things perceptually smooth.
		if (Time.timeSinceLevelLoad < lastPlayTime + playInterval)
			return;

		lastPlayTime = Time.timeSinceLevelLoad;

		if (gameObject.activeInHierarchy)
		{
			SoundEffectInstance sfxInstance = SoundEffectManager.Play(soundDefinition, gameObject, 0, 0);

			if (sfxInstance != null)
			{
				// The display blends between stat counter changes so we can use that to interpolate
				// the values between the timed blend period, so If we blend between 0 and 100 over one 
				// second we can alter the pitch of the sound effect over the same period.
				sfxInstance.AudioSource.pitch = Mathf.Lerp(soundDefinition.pitchRange.Min, soundDefinition.pitchRange.Max,
					Mathf.InverseLerp(previousValue, targetValue, newValue));
			}			
		}

		// If things have stopped changing values we can reset the clip selection.
		if (newValue == targetValue)
			SoundEffectDefinition.ResetClipSelection(soundDefinition);
	}
}
