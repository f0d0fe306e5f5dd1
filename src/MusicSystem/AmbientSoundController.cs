/*
 * Crossfades one AudioSource between ambient clips. ChangeAmbientClip queues a clip, and Update
 * ramps the volume down to zero, swaps in and plays the clip, then ramps back up to one. Only the
 * first instance to run Awake accepts clip changes, and fading runs only while Activated is true.
 */
using UnityEngine;

public class AmbientSoundController : MonoBehaviour {

	public float fadeSpeed = 1f;
	float volume;
	AudioClip nextClip;
	
	public AudioSource audioSource;
	bool activated;
	public bool Activated
	{
		get {return activated;}
		set
		{
			activated = value;
			// Turning off stops playback at once and sets FadeOut, so on reactivation Update fades
			// out, reassigns nextClip and restarts it.
			if(!activated)
			{
				audioSource.Stop();
				fadeState = FadeState.FadeOut;
			}
		}
	}
	
	static AmbientSoundController ambientSoundControllerInstance;

	void Awake()
	{
		if(ambientSoundControllerInstance != null)
		{
			return;
		}

		if(audioSource == null)
		{
			Debug.LogWarning("GetComponent<AudioSource>()", gameObject);
			audioSource = GetComponent<AudioSource>();
		}
		ambientSoundControllerInstance = this;

	}

	void PlayAmbientSound()
	{
		if (audioSource.clip != null)
			audioSource.Play();
	}
	
	enum FadeState
	{
		None,
		FadeOut,
		FadeIn
	}
	FadeState fadeState;
	
	public void ChangeAmbientClip(AudioClip newClip)
	{
		if(ambientSoundControllerInstance != this)
		{
			return;
		}
		nextClip = newClip;
		fadeState = FadeState.FadeOut;
	}
	
	void Update () {
		if(!activated)
			return;

		if(fadeState == FadeState.None)
			return;

		if( fadeState == FadeState.FadeOut)
		{
			// At fadeSpeed 1 a full fade takes one second; at 2 it takes half a second.
			volume -= Time.deltaTime * fadeSpeed;
			if(volume <= 0f)
			{
				volume = 0f;
				fadeState = FadeState.FadeIn;
				audioSource.clip = nextClip;
				PlayAmbientSound();
			}
		} else if(fadeState == FadeState.FadeIn)
		{
			volume += Time.deltaTime * fadeSpeed;
			
			if(volume >= 1f)
			{
				volume = 1f;
				fadeState = FadeState.None;
			}
		}

		audioSource.volume = volume;
	}
}
