/*
 * Plays background music on one AudioSource and one-shot sounds on a second. Both volumes are
 * scaled by a shared fadeScale. Public calls either cut at once (CutToNewTrack into
 * CutToNextTrack) or stage nextTrack, nextLeadin and loopNext for FadeInNextTrack or the fade
 * state machine in Update. Timed switches go through Invoke by method name, so many entry points
 * call CancelInvoke first, which also drops a pending ResumeTrack or CutToNextTrack. The first
 * instance stores itself in a static field, and any later one destroys its own GameObject in
 * Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MusicController : MonoBehaviour 
{
	
	public float fadeOutLength = 2.5f;
	public float fadeInDefaultTrackLength = 2f;
	
	public float startLevelFadeOutDelay = 5f;
	
	public AudioClip defaultTrack;
	
	public AudioSource musicSource;
	public AudioSource oneShotSoundSource;
	
	public AudioClip CurrentTrack
	{
		get{return this.musicSource.clip;}	
	}

	
	/// <summary>
	/// Clips in this list may still play while Activated is false. Awake fills it from
	/// ignoreActivatedClips.
	/// </summary>
	List<AudioClip> ignoreActivatedList = new List<AudioClip>(5);
	
	public float fadeInLength;
	
	bool activated = true;
	/// <summary>
	/// Setting this to false stops only the music source. Update then returns before the fade
	/// logic, so any fade in progress freezes until it is reactivated.
	/// </summary>
	public bool Activated
	{
		get {return activated;}
		set
		{
			activated = value;
			if(!activated)
			{
				musicSource.Stop();
			}
		}
	}
	
	/// <summary>
	/// Set by MuteMusic. CutToNewTrack and CutToNewTrackEndOfLoop treat a muted music clip as not
	/// playing.
	/// </summary>
	bool musicMuted;
	
	
	public AudioClip[] ignoreActivatedClips;
	
	float internalFadeInLength;
	float internalFadeOutLength;
	
	/// <summary>
	/// nextLeadin, nextTrack and loopNext stage the following clip. Each clip field is set to null
	/// once its clip is assigned to musicSource.
	/// </summary>
	AudioClip nextLeadin;
	
	AudioClip nextTrack;

	/// <summary>
	/// Written only by CutToNewTrack and never reset, so a later CutToNextTrack run from an Invoke
	/// or a FadeOutIn also seeks to this time.
	/// </summary>
	float startTime;

	/// <summary>
	/// FadeInNextTrack and ResumeTrack copy this into internalFadeInLength and then reset it to
	/// fadeInLength. It starts at 0, so a fade-in run before anything stages a length completes in
	/// one frame.
	/// </summary>
	float nextInternalFadeInLength;

	bool loopNext = true;

	private const float musicVolumeScale = 1f;
	
	float musicVolume = 1f;
	public float MusicVolume
	{
		// Includes fadeScale; for example, fadeScale 0.5 and musicVolume 0.8 give 0.4.
		get{return fadeScale * musicVolume * musicVolumeScale;}
		set
		{
			musicVolume = value;
			SetMusicVolume();
		}
	}
	
	void OnEnable()
	{
	}

	static MusicController musicController;

	private enum FadeState
	{
		None,
		FadeOut,
		FadeIn,
		FadeOutIn,
	}

	FadeState fadeState = FadeState.None;
	/// <summary>
	/// Runs from 0 (silent) to 1 (full) and multiplies both sources' volumes.
	/// </summary>
	float fadeScale = 1;
	
	void Awake()
	{
		// A second controller removes its whole GameObject before registering or starting any
		// music.
		if(musicController != null)
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		
		
		if(ignoreActivatedClips != null && ignoreActivatedClips.Length > 0)
		{
			ignoreActivatedList.AddRange(ignoreActivatedClips);
		}
		
		if(musicSource == null)
		{
			musicSource = GetComponent<AudioSource>();
		}
		
		if(defaultTrack != null)
		{
			musicSource.clip = defaultTrack;
			PlayMusic();
		}
		
		// Keep a copy so player prefs can change fade lenght.
		internalFadeInLength = fadeInLength;
		internalFadeOutLength = fadeOutLength;
		
		musicController = this;
		SetMusicVolume();
	}
	
	// Event from iPod
	void OniPodPlaybackStateChanged(bool iPodPlaying)
	{
	}

	bool CanPlayMusic()
	{
		if(this.musicSource.enabled == false)
			return false;
		
		// The music source must be enabled. If it is, the clip plays when activated, or when it is
		// in ignoreActivatedList.
		return (activated || ignoreActivatedList.Contains(musicSource.clip));
	}
	
	bool CanPlayOneShotMusic()
	{
		return (activated || ignoreActivatedList.Contains(oneShotSoundSource.clip));
	}
	
	void PlayMusic()
	{
		if(CanPlayMusic())
		{
			musicSource.Play();
		}
	}
	
	/// <summary>
	/// Plays default track
	/// </summary>
	public void PlayDefaultTrack()
	{
		CutToNewTrack(defaultTrack, true);
	}

	
	
	public void FadeInDefaultTrackImediate()
	{
		// Stopping and clearing the clip lets FadeInNextTrack take its fade-in branch straight
		// away instead of fading out first, unless a one-shot is still playing.
		this.fadeScale = 0;
		this.musicSource.Stop();
		this.musicSource.clip = null;

		this.FadeInNewTrack(defaultTrack, true, null);
	}

	/// <summary>
	/// Sets the default track to a new song track.
	/// </summary>
	public void SetDefaultTrack(AudioClip newTrack)
	{
		defaultTrack = newTrack;
	}
	
	/// <summary>
	/// Fades in default track.
	/// </summary>
	public void FadeInDefaultTrack()
	{
        FadeInNewTrack(defaultTrack, true);
	}
	
	/// <summary>
	/// Muting rather than stopping keeps the music position. ResumeTrack runs when the one-shot
	/// clip ends and fades back in over resumeFadeLength.
	/// </summary>
	public void StopAndPlayOneShot(AudioClip newTrack, float resumeFadeLength)
	{
		MuteMusic();
		CancelInvoke();
		
		oneShotSoundSource.clip = newTrack;
		
		oneShotSoundSource.Play();
		
		SetMusicVolume();
		
		this.nextInternalFadeInLength = resumeFadeLength;
		Invoke("ResumeTrack", newTrack.length);
		
	}
	
	public void PlayOneShot(AudioClip oneshotTrack)
	{
		// Cancelling here also drops a ResumeTrack scheduled by StopAndPlayOneShot, so music stays
		// muted.
		CancelInvoke();
		oneShotSoundSource.clip = oneshotTrack; 
		
		oneShotSoundSource.Play();
	}
	
	/// <summary>
	/// don't reset the music timeing so we can resume halfway thru etc..
	/// </summary>
	void MuteMusic()
	{
		musicMuted = true;
		musicSource.mute = true;
	}
	
	void UnMuteMusic()
	{
		musicMuted = false;
		musicSource.mute = musicMuted;
	}

	/// <summary>
	/// This does not call Play. If the clip was not the default, it is replaced and rewound, and
	/// Update restarts the default once both sources are silent.
	/// </summary>
	public void ResumeTrack()
	{
		fadeState = FadeState.FadeIn;
		fadeScale = 0;
		SetMusicVolume();
		
		if(musicSource.clip != defaultTrack)
		{
			musicSource.clip = defaultTrack;
			musicSource.time = 0;
		}
		
		
		UnMuteMusic();

		this.internalFadeInLength = this.nextInternalFadeInLength;
		this.nextInternalFadeInLength = this.fadeInLength;
		
	}
		
	public void FadeInNewTrackDelayed(AudioClip newTrack, float delay, bool loop, AudioClip leadin = null)
	{
		CancelInvoke();
		nextLeadin = leadin;
		nextTrack = newTrack;
		loopNext = loop;
		
		Invoke("FadeInNextTrack", delay);
	}

    public void FadeInNewTrack(AudioClip newTrack, bool loop, AudioClip leadin = null)
    {
        CancelInvoke();
        nextLeadin = leadin;
        nextTrack = newTrack;
        loopNext = loop;
        FadeInNextTrack();
    }

	/// <summary>
	/// With both sources idle, it loads the lead-in (then schedules the main track) or the main
	/// track, and fades in from 0. If the staged clip is already loaded and no one-shot plays, only
	/// the loop flag is updated. Otherwise it sets FadeOutIn so Update fades out, cuts and fades
	/// in.
	/// </summary>
	void FadeInNextTrack()
	{
		CancelInvoke();

		// If our music track or one shot sound is not currently playing and is not loaded, then fade in.
		if( (musicSource.clip == null || musicSource.isPlaying == false) && (oneShotSoundSource.clip == null || oneShotSoundSource.isPlaying == false))
		{
				
			// If we have a leadin. play the leadin once.
			if(nextLeadin != null)
			{
				musicSource.clip = nextLeadin;
				nextLeadin = null;
				musicSource.loop = false;
				Invoke("CutToNextTrack", musicSource.clip.length);
			}else
			{
				musicSource.clip = nextTrack;
				nextTrack = null;
				musicSource.loop = loopNext;
			}
			
			PlayMusic();
			fadeState = FadeState.FadeIn;
			fadeScale = 0;

		}else
		{
			// If a new track is not required, but not playing a track due to some music or sound being played from the pod, just loop flags.
			if(oneShotSoundSource.isPlaying == false && (musicSource.clip == nextTrack || musicSource.clip == nextLeadin) )
			{// Don't need to do anything.
				if(musicSource.loop != loopNext)
				{
					musicSource.loop = loopNext;
				}
				
			// Otherwise fade out and in.
			}else
			{
				fadeState = FadeState.FadeOutIn;
			}
		}
		


		
		internalFadeInLength = nextInternalFadeInLength;	// Temp for next track fade in.
		nextInternalFadeInLength = this.fadeInLength;
		
		internalFadeOutLength = fadeOutLength;
		
		// Fading in over an existing sound effect. work out how much time we have to fade out.
		if(fadeState == FadeState.FadeOutIn)
		{
			// The fade-out is shortened to end with the sound; with fadeOutLength 2.5 and a
			// one-shot at 9 s of 10 s, it fades over 1 s.
			if(oneShotSoundSource.isPlaying && oneShotSoundSource.clip != null)
			{
				
                internalFadeOutLength = Mathf.Min(internalFadeOutLength, oneShotSoundSource.clip.length - oneShotSoundSource.time);
            }else
			{
                if(musicSource.clip != null && musicSource.isPlaying)
                {
                    internalFadeOutLength = Mathf.Min(internalFadeOutLength, musicSource.clip.length - musicSource.time);
                }
            }
		}
	}
	
	/// <summary>
	/// Cut to new track.
	/// </summary>
	/// <param name="newTrack">New track.</param>
	/// <param name="loop">If set to <c>true</c> loop track.</param>
	public void CutToNewTrack(AudioClip newTrack, bool loop, float startTimeSeconds = 0, AudioClip leadIn = null)
	{
		CutToNewTrack(newTrack, loop, false, startTimeSeconds, leadIn);
	}
	
    /// <summary>
    /// Returns early only when the same clip is loaded, unmuted, and the caller asked to ignore it.
    /// </summary>
    public void CutToNewTrack(AudioClip newTrack, bool loop, bool ignoreIfTrackIsAlreadyPlaying, float startTimeSeconds = 0, AudioClip leadIn = null)
    {
        if(newTrack == musicSource.clip && !this.musicMuted && ignoreIfTrackIsAlreadyPlaying)
        {
            return;
        }

		CancelInvoke();
		nextLeadin = leadIn;
		nextTrack = newTrack;
		loopNext = loop;
		startTime = startTimeSeconds;
		CutToNextTrack();
	}
	
	/// <summary>
	/// With a lead-in, plays it once at full volume, then CutToNewTrackEndOfLoop schedules
	/// nextTrack for when the lead-in ends. With neither staged, this only stops the music.
	/// </summary>
	void CutToNextTrack()
	{
		musicSource.Stop();
		
		// if we have a lead in track to play, cut to it.
		if(nextLeadin != null)
		{
			UnMuteMusic();
			
			musicSource.clip = nextLeadin;
			musicSource.loop = false;
			musicSource.time = startTime;
			PlayMusic();
			
			fadeScale = 1;
			fadeState		= FadeState.None;
			SetMusicVolume();
			
			nextLeadin = null;
			CutToNewTrackEndOfLoop(nextTrack, loopNext);
			
		}else if(nextTrack != null)
		{
			UnMuteMusic();
			
			musicSource.clip = nextTrack;
			musicSource.loop = loopNext;
			musicSource.time = startTime;
			PlayMusic();
			
			fadeScale = 1;
			fadeState		= FadeState.None;
			SetMusicVolume();
			
			nextTrack = null;
		}
	}
	

	private bool autoStartDefaultTrack = true;
	
	public void AutoStartDefaultTrack(bool autoStart)
	{
		autoStartDefaultTrack = autoStart;
	}
	
	/// <summary>
	/// Fades out and doesn't restart music.
	/// </summary>
	public void FadeOut()
	{
		fadeState = FadeState.FadeOut;
		nextTrack = null;
		internalFadeOutLength = fadeOutLength;
	}

	public void FadeOut(float fadeOutLength)
	{
		fadeState = FadeState.FadeOut;
		nextTrack = null;
		internalFadeOutLength = fadeOutLength;
	}
	
	/// <summary>
	// Fades in the default track at the end of the loop of the current track.
	// Might not work with leadins.
	/// </summary>
	public void FadeInDefaultTrackEndOfLoop(float fadeLegnth)
	{
			nextLeadin = null;
			nextTrack = defaultTrack;
			loopNext = true;
	
			nextInternalFadeInLength = fadeLegnth;
	
			float elapsedTime = 0;
	
			if(musicSource.clip != null && musicSource.isPlaying)
			{
				elapsedTime = musicSource.clip.length - musicSource.time;
			}
			
			Invoke("FadeInDefaultTrackImediate", elapsedTime);
	}
	
    public void CutToDefaultTrackEndOfLoop()
    {
        nextLeadin = null;
        nextTrack = defaultTrack;
        loopNext  = true;

        float elapsedTime = 0;

        if(musicSource.clip != null && musicSource.isPlaying)
        {
            elapsedTime = musicSource.clip.length - musicSource.time;
        }

        // The wait uses real-time deltas and is cancelled by StopAllCoroutines rather than
        // CancelInvoke; a new call discards the earlier wait.
        StopAllCoroutines();
        StartCoroutine(InvokeRealtime("PlayDefaultTrack", elapsedTime));
    }

    IEnumerator InvokeRealtime(string function, float delay)
    {
        while(delay > 0f)
        {
            delay -= TimeController.deltaRealtime;
            yield return null;
        }

        // Always sends PlayDefaultTrack, whatever the function argument names.
        SendMessage("PlayDefaultTrack");
    }

	public void CutToNewTrackEndOfLoop(AudioClip newTrack, bool loop, AudioClip leadIn = null)
	{
		CancelInvoke();
		
		nextTrack = newTrack;
		nextLeadin = leadIn;
		loopNext = loop;

		float elapsedTime = 0;
		
		// if a music clip is playing, work out how long it has been since it started
		if(musicSource.clip != null && musicSource.isPlaying && !this.musicMuted)
		{
			elapsedTime = musicSource.clip.length - musicSource.time;
		}else if(oneShotSoundSource.clip != null && oneShotSoundSource.isPlaying)
		{
			elapsedTime = oneShotSoundSource.clip.length - oneShotSoundSource.time;
		}

		Invoke("CutToNextTrack", elapsedTime);
	}
	
	void Update () 
	{
		// The one-shot volume is set every frame, so a global mute while deactivated silences it
		// at once.
		if(Activated == false && AudioVolumeControl.GetInstance().GetMuteAllSound())
			oneShotSoundSource.volume = 0;
		else
			oneShotSoundSource.volume = OneShotVolume;
		
		if(!activated)
			return;
		
		// The blocks run in order, so a FadeOutIn that completes switches to FadeIn and takes its
		// first fade-in step in the same frame.
		if(fadeState == FadeState.FadeOutIn)
		{
			if(InternalFadeOut())
			{
				CutToNextTrack();
				fadeState = FadeState.FadeIn;
				fadeScale = 0;

			}
			SetMusicVolume();			
		}		
		
		if(fadeState == FadeState.FadeOut)
		{
			if(InternalFadeOut())
			{
				fadeState = FadeState.None;
				
				if(autoStartDefaultTrack)
				{
					FadeInDefaultTrack();
				}
			}			
			SetMusicVolume();
		}
		
		if(fadeState == FadeState.FadeIn)
		{
			if(InternalFadeIn())
			{
				fadeState = FadeState.None;	
			}
			SetMusicVolume();
		}
		
		if(musicSource.isPlaying == false && oneShotSoundSource.isPlaying == false && defaultTrack != null)
		{
			if(autoStartDefaultTrack)
			{
                // There is a next track but we're still waiting a delay before playing it.  Not good to switch so early, return.
                if(nextTrack != null && IsInvoking("CutToNextTrack"))
                    return;

				nextInternalFadeInLength = this.fadeInDefaultTrackLength;
				FadeInDefaultTrack();
			}
		}
	}
	
	void SetMusicVolume()
	{
		musicSource.volume = MusicVolume;
		oneShotSoundSource.volume = OneShotVolume;
	}
	
	float OneShotVolume
	{
		get 
		{
			// MusicVolume already includes fadeScale, so the fade applies twice here; fadeScale
			// 0.5 with musicVolume 1 gives 0.25. When deactivated and the one-shot clip is
			// allowed, the global volume replaces it.
			float volume = fadeScale * MusicVolume;
			if(Activated == false && CanPlayOneShotMusic())
			{
				volume = AudioVolumeControl.GetInstance().GetVolume();
            }
			
			return volume;
		}
    }
	
	public bool realTime;

    float DeltaTime
    {
        get
        {
            if(realTime)
                return TimeController.deltaRealtime;

            return Time.deltaTime;
        }
    }
	

	/// <summary>
	/// Adds one frame's share of the fade; over 2 s at about 0.0167 s per frame, that is about
	/// 0.0083 per frame, about 120 frames. A length of 0 or less completes at once.
	/// </summary>
	bool InternalFadeIn()
	{
		if(internalFadeInLength > 0)
		{
            fadeScale += DeltaTime / internalFadeInLength;
		}else
		{
			fadeScale = 1f;
		}
		
		if(fadeScale >= 1f)
		{
			fadeScale = 1f;
			return true;
		}
		
		return false;		
	} 
	
	/// <summary>
	/// On reaching 0, it restores fadeScale to 1 and stops and clears the music. The one-shot is
	/// also cleared unless deactivated music may still play it.
	/// </summary>
	bool InternalFadeOut()
	{
		if(internalFadeOutLength > 0)
		{
            fadeScale -= DeltaTime / internalFadeOutLength;
		}else
		{
			fadeScale = 0f;
		}
		
		if(fadeScale <= 0f)
		{
			fadeScale = 1f;
			
			if(this.oneShotSoundSource.isPlaying)
			{
				if(Activated || !CanPlayOneShotMusic())
				{
					oneShotSoundSource.Stop();
					oneShotSoundSource.clip = null;
				}
			}
			
			musicSource.Stop();
			musicSource.clip = null;
			
			return true;
		}
		
		return false;  
	}
}
