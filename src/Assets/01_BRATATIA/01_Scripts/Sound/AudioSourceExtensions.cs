/*
 * Extension helpers for playing sounds on an AudioSource and for creating configured AudioSources.
 * Play accepts a SoundEffectDefinition, whose settings are copied onto the source before playing,
 * or a bare AudioClip, and returns the expected playback time. AddAudioSource adds a source that
 * does not play on awake and applies a definition's settings, falling back to the controller's
 * defaults when none is given.
 */
using UnityEngine;

public static class AudioSourceExtensions
{
	public static float Play(this AudioSource audioSource, Object soundObject)
    {
        if (audioSource == null)
        {
            return 0f;
        }

		var definition = soundObject as SoundEffectDefinition;
		if (definition != null)
		{
			audioSource.Stop();
			AudioClip clip = SoundEffectDefinition.SetAudioSourceSettings(definition, audioSource);

			if (clip != null)
			{
				audioSource.Play();
				// Playback time shrinks as pitch rises: a 2 s clip at pitch 2 reports 1 s.
				return (clip.length / audioSource.pitch);
			}
			return 0f;
		}
        
		var audioClip = soundObject as AudioClip;
		if (audioClip != null)
		{
			audioSource.clip = audioClip;
			audioSource.Play();
			return (audioClip.length / audioSource.pitch);

		}
		// Any other object type, or null, plays nothing and reports zero.
		return 0f;
    }
    
	public static AudioSource AddAudioSource(this GameObject go)
	{
		if (SoundEffectDefinition.DebugSound)
		{
			Debug.LogWarning("Sound using default sound settings", go);
		}

		return AddAudioSource(go, AudioController.DefaultAudioSourceSettings);
    }

	public static AudioSource AddAudioSource(this GameObject go, SoundEffectDefinition defaultSourceSettings)
	{
		AudioSource result = go.AddComponent<AudioSource>();
		result.playOnAwake = false;

		if (defaultSourceSettings == null)
		{
			if (SoundEffectDefinition.DebugSound)
			{
				Debug.LogWarning("Sound using default sound settings", go);
			}
			defaultSourceSettings = AudioController.DefaultAudioSourceSettings;
		}

		SoundEffectDefinition.SetAudioSourceSettings(defaultSourceSettings, result);
		
		return result;
    }
}
