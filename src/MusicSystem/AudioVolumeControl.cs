/*
 * Keeps the music mute, sound-effect mute and master volume settings. It applies them to the music
 * and ambient controllers, an AudioMixer parameter and AudioListener.volume, and optionally
 * persists each in PlayerPrefs. Saved values are reloaded in Start, after Awake has published the
 * static instance, and each mute change raises its static event.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;

public class AudioVolumeControl : MonoBehaviour 
{
	public bool saveInPlayerPrefs = true;
	
	bool muteSFX;
	bool muteMusic;
	
	float volume = 1;
	
	public AudioMixer mixer;

	const string sfxVolumeParameter = "SFXVolume";
	
	AudioController audioController;

	static AudioVolumeControl instance;

	public static Action onMusicMuteChanged;
	public static Action onSoundMuteChanged;

	public static AudioVolumeControl GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		audioController = AudioController.GetInstance();
		
		// Excluding the music source from listener volume keeps SetVolume's AudioListener.volume
		// from scaling music.
		if(audioController != null && audioController.musicSource != null && audioController.musicSource.GetComponent<AudioSource>() != null)
		{
			audioController.musicSource.GetComponent<AudioSource>().ignoreListenerVolume = true;
		}
		
		if(saveInPlayerPrefs)
		{
			if(PlayerPrefs.HasKey("MUTE_MUSIC"))
			{
				MuteMusic(PlayerPrefs.GetInt("MUTE_MUSIC")==1);
			}
			
			if(PlayerPrefs.HasKey("MUTE_SFX"))
			{
				MuteSFX(PlayerPrefs.GetInt("MUTE_SFX")==1);
			}
			
			if(PlayerPrefs.HasKey("VOLUME"))
			{
				SetVolume(PlayerPrefs.GetFloat("VOLUME"));
			}
		}
	}

	public void ToggleMusicMute()
	{
		MuteMusic(!muteMusic);
	}
	
	public void MuteMusic(bool mute)
	{

		// Muting deactivates music and activates ambient sound; unmuting reverses this. The
		// Activated checks skip the swap when music already matches the request.
		if(audioController != null && audioController.musicSource != null && mute == true && audioController.musicSource.Activated)
		{
			audioController.musicSource.Activated = false;
			
			
			if(audioController.ambientSource != null)
			{
				audioController.ambientSource.Activated = true;
			}
			
		}else if(audioController != null && audioController.musicSource != null && mute == false && audioController.musicSource.Activated == false)
		{
			audioController.musicSource.Activated = true;
			
			
			if(audioController.ambientSource != null)
			{
				audioController.ambientSource.Activated = false;
			}
		}

		// The flag is stored, saved and announced even when Start found no AudioController.
		muteMusic = mute;
		int playerPrefsMute = 0;
		
		if(mute)
			playerPrefsMute = 1;
		
		if(saveInPlayerPrefs)
			PlayerPrefs.SetInt("MUTE_MUSIC", playerPrefsMute);

		if (onMusicMuteChanged != null)
		{
			onMusicMuteChanged ();
		}
	}

	public void ToggleSFXMute()
	{
		MuteSFX(!muteSFX);
	}
	
	public void MuteSFX(bool mute)
	{
		muteSFX = mute;
		
		if(mute)
		{
			// -80 dB is the mixer's floor for silence, and 0 dB leaves the group at unity gain.
			mixer.SetFloat(sfxVolumeParameter, -80);
		}else
		{
			mixer.SetFloat(sfxVolumeParameter, 0);
		}
		
		int playerPrefsMute = 0;
		
		if(mute)
			playerPrefsMute = 1;

		if(saveInPlayerPrefs)
			PlayerPrefs.SetInt("MUTE_SFX", playerPrefsMute);
		
		if (onSoundMuteChanged != null)
		{
			onSoundMuteChanged ();
		}
	}
	
	public void SetVolume(float volume)
	{
		this.volume = volume;
		
		AudioListener.volume = volume;
		
		if(saveInPlayerPrefs)
			PlayerPrefs.SetFloat("VOLUME", volume);
	}
	
	public float GetVolume()
	{
		return this.volume;
	}
	
	/// <summary>
	/// Returns only the sound-effect mute flag.
	/// </summary>
	public bool GetMuteAllSound()
	{
		return this.muteSFX;
	}
	
	public bool GetMuteMusic()
	{
		return this.muteMusic;
	}
	
}
