/*
 * Holds the scene's music, ambient and volume components for lookup through a static instance. On
 * Awake it publishes its default SoundEffectDefinition statically.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {
	
	[HideInInspector]
	public static SoundEffectDefinition DefaultAudioSourceSettings;
	
	

	static AudioController singletonInstance;
	public MusicController musicSource;
	
	
	public AmbientSoundController ambientSource;


	public AudioVolumeControl volumeControl;

	public SoundEffectDefinition defaultAudioSourceSettings;
	
	public static AudioController GetInstance()
	{
		return singletonInstance;
	}

	public static bool InstanceExists()
	{
		return (singletonInstance != null);
	}	
	
	void Awake()
	{
		DefaultAudioSourceSettings = defaultAudioSourceSettings;
		// The last instance to wake replaces any earlier one, and InstanceExists reports false
		// until one has woken.
		singletonInstance = this;
	}

	void OnEnable()
	{
	}
}
