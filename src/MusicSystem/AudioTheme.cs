/*
 * Describes a set of music tracks plus an ambient clip and applies them through the
 * AudioController's music and ambient components. ApplyNewTheme picks a random track as the music
 * default. It either keeps an already matching playlist running or starts the track by fading or
 * cutting, then schedules AutoMixTheme after that track's length so multi-track themes keep
 * picking new tracks. SetNewTheme only records CurrentTheme, while ApplyNewTheme raises
 * onAudioThemeChanged.
 */
using UnityEngine;
using System;

public class AudioTheme : MonoBehaviour {

	public static AudioTheme CurrentTheme { get; private set; }


	public static Action<AudioTheme> onAudioThemeChanged;

	
	public static void SetNewTheme(AudioTheme theme)
	{
		CurrentTheme = theme;
	}


    public AudioClip[] musicThemes;

    public AudioClip ambientSound;

    public bool defaultMusicTheme;

    public bool autoPlay;

    public bool fadePreviousTheme = true;
	
	public float musicBalance;
	public bool autoMixThemes = true;

    public AudioTheme defaultTheme;

    static public AudioTheme DefaultTheme;

	public bool realTime;

    void Awake()
    {
        // Only a theme with defaultTheme assigned overwrites the static DefaultTheme, so the last
        // such theme to wake wins.
        if(defaultTheme != null)
        {
            DefaultTheme = defaultTheme;
        }
    }

    void OnEnable()
    {
        // With defaultMusicTheme set, each enable records this theme as CurrentTheme; autoPlay
        // applies it immediately.
        if(defaultMusicTheme)
        {
            SetNewTheme (this);
        }

        if(autoPlay)
        {
            ApplyNewTheme(this);
        }
    }

	bool ContainsTrack(AudioClip musicTrack)
	{
        for(int i = 0; i < musicThemes.Length; ++i)
		{
			if(musicThemes[i] == musicTrack)
				return true;
		}
		return false;
	}

	public void AutoMixTheme()
	{
		AudioTheme lastAutoMix = this;
		
		AudioController audioController = AudioController.GetInstance();
		
		if(audioController != null && lastAutoMix.musicThemes.Length > 0)
		{			
			// The music counts as already in this theme when the current track is one of its
			// tracks, or when the default track is and the source is not looping.
			bool isInPlaylist = lastAutoMix.ContainsTrack(audioController.musicSource.CurrentTrack) || 
								(lastAutoMix.ContainsTrack(audioController.musicSource.defaultTrack) && 
                                 !audioController.musicSource.musicSource.loop);
			
            // Random.Range with int bounds excludes int.MaxValue, so the modulo gives an index
            // from 0 to Length-1; a draw of 7 with 3 tracks picks index 1.
            AudioClip nextTrack = lastAutoMix.musicThemes[UnityEngine.Random.Range(0, int.MaxValue) % lastAutoMix.musicThemes.Length];

			audioController.musicSource.SetDefaultTrack(nextTrack);
			// if we're already in the playlist don't do anything to break us out
			if(isInPlaylist)
			{
                 // If our track isn't currently playing, cut to new track on end of loop
                if(audioController.musicSource.CurrentTrack != nextTrack)
					audioController.musicSource.CutToDefaultTrackEndOfLoop();
				
				
				if(!audioController.musicSource.musicSource.isPlaying)
					audioController.musicSource.PlayDefaultTrack();

				
				// Reschedules itself after nextTrack's length; the chain stops once the music is
				// outside this theme, since nothing is scheduled there.
				if(lastAutoMix.autoMixThemes && lastAutoMix.musicThemes.Length > 1)
				{
					lastAutoMix.Invoke("AutoMixTheme", nextTrack.length);
				}
			}	
		}
	}
		
    /// <summary>
    /// Does nothing for a null theme or without an AudioController; a theme with no tracks still
    /// changes the ambient clip and realTime and raises the event.
    /// </summary>
    public static void ApplyNewTheme(AudioTheme newAudioTheme)
    {
            if(newAudioTheme == null)
                return;

            AudioController audioController = AudioController.GetInstance();

            if(audioController != null)
            {
				
				if(newAudioTheme.musicThemes.Length > 0)
				{
	                bool isInPlaylist = newAudioTheme.ContainsTrack(audioController.musicSource.CurrentTrack) || 
										(newAudioTheme.ContainsTrack(audioController.musicSource.defaultTrack) && 
                                         !audioController.musicSource.musicSource.loop);
					
                    AudioClip nextTrack = newAudioTheme.musicThemes[UnityEngine.Random.Range(0, int.MaxValue) % newAudioTheme.musicThemes.Length];
					
					audioController.musicSource.SetDefaultTrack(nextTrack);
	                // if we're already in the playlist don't do anything to break us out
	                if(isInPlaylist)
					{                      
                        // If our track isn't currently playing, cut to new track on end of loop
                        if(audioController.musicSource.CurrentTrack != nextTrack)
							audioController.musicSource.CutToDefaultTrackEndOfLoop();
						
						
						if(!audioController.musicSource.musicSource.isPlaying)
							audioController.musicSource.PlayDefaultTrack();
	                } else
	                {			
	                    // Outside the playlist, auto-start of the default track is enabled before
	                    // fading or cutting to it.
	                    audioController.musicSource.AutoStartDefaultTrack(true);
	                    if(newAudioTheme.fadePreviousTheme)
	                    {	
	                        audioController.musicSource.FadeInDefaultTrack();
	                    }else
	                    {
	                        audioController.musicSource.CutToNewTrack(audioController.musicSource.defaultTrack, true, true);
	                    }
	                   }
					
					if(newAudioTheme.autoMixThemes && newAudioTheme.musicThemes.Length > 1)
					{
						newAudioTheme.Invoke("AutoMixTheme", nextTrack.length);
					}
				}
				
                // A null ambientSound fades the ambient out, and PlayAmbientSound then skips the
                // null clip.
                audioController.ambientSource.ChangeAmbientClip(newAudioTheme.ambientSound);
				audioController.musicSource.realTime = newAudioTheme.realTime;
					
				if (onAudioThemeChanged != null)
				{
					onAudioThemeChanged (newAudioTheme);
				}
			}
    }

    /// <summary>
    /// Picks a random default track and switches at the end of the current loop, without the
    /// playlist check or rescheduling.
    /// </summary>
    public void SwitchMusic()
    {
        AudioController audioController = AudioController.GetInstance();

        if(musicThemes.Length > 0 && audioController != null)
        {
            audioController.musicSource.SetDefaultTrack( musicThemes[ UnityEngine.Random.Range(0, int.MaxValue) % musicThemes.Length ] );

            audioController.musicSource.CutToDefaultTrackEndOfLoop();
        }
    }

    public static void FadeOutMusic(float fadeTime = 0.5f, bool autoRestartMusic = false)
    {
        AudioController audioController = AudioController.GetInstance();
        // The instance is used without a null check, so an AudioController must exist.
        audioController.musicSource.AutoStartDefaultTrack(autoRestartMusic);
        audioController.musicSource.FadeOut(fadeTime);
    }

}
