/*
 * Changes the music on AudioController's music source when its sequence starts, using the
 * transition picked by transitionType. It can then record clip as the default track, and it always
 * passes on the auto-play flag. EndSequence runs in the same call, so later steps never wait for
 * the music. In edit mode the GameObject is renamed after the clip.
 */
using UnityEngine;

public class SequencedMusic : LevelSequence {

	public enum MusicTransitionType {
		FadeOutIn,
		CutIn,
		CutInAtEndOfLoop,
		FadeOut,
		StopAndOneShot,
        OverlayOneShot
	}

	private SequencedMusic () {

		onSequenceStart += StartSound;

	}

	public MusicTransitionType transitionType;
	
	public AudioClip leadin;
	
	public float leadInStartTime;
	
	public AudioClip clip;
	
	public bool loopClip = true;

    public bool setAsDefaultTrack = false;

    public bool autoPlayDefaultTrack = true;

    /// <summary>
    /// Mixer level set while an overlay one-shot plays, applied over 0.2 seconds.
    /// </summary>
    private float overlayMusicMixerVolume = -5f;

    void RestoreMusicMixerVolume () {
        AudioMixerController.RestoreMusicMixerVolumeStatic(2.0f);        
    }

	public void StartSound ( LevelSequence sequence ) {

		switch(transitionType) {
            case MusicTransitionType.OverlayOneShot:
            {
                // The lead-in wins, and clip is used only when no lead-in is assigned; with
                // neither set nothing plays and the mixer is left alone.
                AudioClip playClip = leadin != null ? leadin : clip;
                if ( playClip != null ) {

                    // Cancels any Invoke still pending on this component before the mixer is
                    // lowered again.
                    CancelInvoke();

                    AudioMixerController.SetMusicMixerVolumeStatic( overlayMusicMixerVolume, 0.2f );
                    
                    AudioController.GetInstance().musicSource.PlayOneShot(playClip);
                    
                    // The restore delay equals the clip length, e.g. 3.0 for a 3 second clip.
                    AudioMixerController.RestoreMusicMixerVolumeStaticDelayed( playClip.length );
                }


                break;
            }
			case MusicTransitionType.StopAndOneShot:
            {
                // Same lead-in-first choice as the overlay case, handed to StopAndPlayOneShot with
                // 2f; no mixer change is made here.
                AudioClip playClip = leadin != null ? leadin : clip;
                if ( playClip != null ) {
                    
                    AudioController.GetInstance().musicSource.StopAndPlayOneShot(playClip, 2f);
                }

			break;
            }
			case MusicTransitionType.CutIn:
            {
                // Either clip or leadin is enough, so clip may be null when only a lead-in is
                // given; with both null FadeOut is called instead.
                if ((clip != null) || (leadin != null)) 
                {
                    
                    AudioController.GetInstance().musicSource.CutToNewTrack(clip, loopClip, leadInStartTime, leadin);
                    
                }
                else
                {               
                    AudioController.GetInstance().musicSource.FadeOut();

                }
                
                break;
            }
		    case MusicTransitionType.FadeOutIn:
            {


                if ((clip != null) || (leadin != null)) 
                {
                    
                    AudioController.GetInstance().musicSource.FadeInNewTrack(clip, loopClip, leadin);
                    
                }
                else
                {               
                    AudioController.GetInstance().musicSource.FadeOut();
                    
                }
                
                break;
            }
			case MusicTransitionType.CutInAtEndOfLoop:
                // With no clips this still calls CutToNewTrackEndOfLoop with null clips and
                // looping true, rather than FadeOut as the other cut and fade cases do.
                if ((clip != null) || (leadin != null)) 
                {
                                        
                    AudioController.GetInstance().musicSource.CutToNewTrackEndOfLoop(clip, loopClip, leadin);
                    
                }
                else
                {               
                    AudioController.GetInstance().musicSource.CutToNewTrackEndOfLoop(null,true, null);
                    
                }

			break;
			
			case MusicTransitionType.FadeOut:
	            AudioController.GetInstance().musicSource.FadeOut();
			break;

		}
        
		// Runs after every transition type, so clip becomes the default even for the one-shot
		// cases, and even when it is null.
		if ( setAsDefaultTrack ) {
            AudioController.GetInstance().musicSource.SetDefaultTrack( clip );
        }

        // Called on every start whatever setAsDefaultTrack is, so each SequencedMusic that runs
        // overwrites the auto-play setting.
        AudioController.GetInstance().musicSource.AutoStartDefaultTrack( autoPlayDefaultTrack );

		EndSequence();
    }
	
	private void OnDrawGizmos () {
		
		if (Application.isPlaying) {
			return;
		}
		
		string name = gameObject.name;
		
		if ( clip != null ) {
			name = "SequencedMusic - " + clip.name;
		} else {
			name = "SequencedMusic - Null Clip";
		}
		
		if ( gameObject.name != name ) {
			gameObject.name = name;
		}
		
	}
}
