/*
 * Plays a sound when one selected event occurs (start, enable, becoming visible to the hero
 * camera, collision, UI input or a menu transition) and shapes its volume while it plays. Every
 * trigger goes through AttemptPlay, which proceeds only when the event equals playWhen. Play then
 * enforces the single-play rule, and PlaySound obtains a SoundEffectInstance from
 * SoundEffectManager, either from the assigned definition or from a random clip. The instance
 * stays reserved until it is replaced or the component is disabled. Update blends volume towards a
 * target and combines it with on-screen, speed and animation factors in SetVolume.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;

public class SoundEffect : MonoBehaviour {
    [Header("Defaults")]
    public List<AudioClip>  clips = new List<AudioClip>();

    [Header("Sound Definition")]
    public SoundEffectDefinition soundEffectDefinition;

    public bool             playAsOneShot;

    public AudioMixerGroup  output;

    [Header("Pitch Randomisation")]
    public MinMaxValue      pitchRange = new MinMaxValue(1f, 1f);

    [Header("Volume Scaling")]
    public bool screenSpaceVolumeScaling = true;

    [Header("Motion Volume")]
    public bool             speedVolumeScaling;
    public float            speedVolumeBlendSpeed = 1f;

    [FormerlySerializedAs("volumeSpeedScale")]
    public AnimationCurve   velocityVolumeScale;

    [Header("Collision Impact Volume")]
    [FormerlySerializedAs("volumeVelocityScale")]
    public AnimationCurve   collisionImpactSpeedVolumeScale;

    [Header("Components")]
    public SoundEffectInstance soundEffectInstance;
    public AudioSource      audioSource;
    
    public bool             findAudioSource;

    [Header("Event Parameters")]
    public PlayWhen playWhen;

    public bool             canPlayMultipleTimes = true;
    /// <summary>
    /// Set by Play and cleared by Stop; Update does no volume work while this is false.
    /// </summary>
    bool                    activated;
    /// <summary>
    /// Counts plays since the last disable; OnDisable resets it, so with canPlayMultipleTimes off
    /// the sound plays at most once per enabled period.
    /// </summary>
    int playcount;


    private float collisionVolumeScale = 1f;
    private float currentVelocityVolumeScale = 1f;

    /// <summary>
    /// Frame of the last render by cam; -1 makes the first render count as newly visible.
    /// </summary>
    int lastVisible = -1;

	/// <summary>
	/// The first positive result is cached and returned from then on. Without a definition it takes
	/// the longest clip, or the source's clip when the list is null, multiplied by pitchRange.Min;
	/// a zero result is recomputed on every call.
	/// </summary>
	public float GetMaxLength() {

        if (maxLengthCache > 0f) {
            return maxLengthCache;
        }

        if (soundEffectDefinition != null) {
            maxLengthCache = soundEffectDefinition.GetMaxLength();
            return maxLengthCache;
        }

        float max = 0f;

		if (clips != null) {
            for (int i = 0; i < clips.Count; i++) {
                max = Mathf.Max(max, clips[i].length);
            }
        }
		else if (audioSource != null && audioSource.clip != null) {
			max = audioSource.clip.length;
		}

        maxLengthCache = max * pitchRange.Min;
        return maxLengthCache;
	}

	float maxLengthCache = -1f;



    Camera cam;

    /// <summary>
    /// True while this component holds a reservation on soundEffectInstance; it is cleared before
    /// Release so the reservation is released only once.
    /// </summary>
    bool reserved = true;


    private float volumeTarget = 1f;
    private float volumeBlendSpeed = 1f;
    public float animationVolumeScalar = 1f;

    float onScreenVolumeScale = 1f;
    float volume = 1f;
    /// <summary>
    /// Starts at -1 so the first SetVolume call clears the change threshold and is applied.
    /// </summary>
    float lastVolume = -1f;

    void OnWillRenderObject() {

        // this is a hack. it prevents multi-pass rendering per camera from triggering multiple plays
        if (Camera.current != cam) {
            return;
        }
        
        // Plays only if the object was not rendered in the previous frame. If it was last seen at
        // frame 10, renders at frames 10 and 11 do not replay, but a render at frame 13 does (11 <
        // 13).
        if (lastVisible + 1 < Time.frameCount) {
            AttemptPlay(PlayWhen.OnVisible);
        }

        // it is likely an extra pass is rendered after the screenshow is taken
        // what we want, is the camera to render at least once, with the object visible
        lastVisible = Time.frameCount;
    }

     void MenuOnTransitionOn(UIMenuManager.TransitionType transition) {
        AttemptPlay(PlayWhen.MenuTransitionOn);
     }

     void MenuOnTransitionOff(UIMenuManager.TransitionType transition) {
        AttemptPlay(PlayWhen.MenuTransitionOff);
     }

     void OnDrawGizmos() {
         if (Application.isPlaying) {
             return;
         }
         // cull unassigned
         for (int i = clips.Count - 1; i >= 0; i--) {
             if (clips[i] == null) {
                 clips.RemoveAt(i);
             }
         }
     }


    void Awake() {

        // Instances are spawned at sourceObject. When it is unset, it falls back to the
        // audioSource's GameObject, then to this GameObject.
        if (sourceObject == null) {
        	if (audioSource != null) {
				Debug.LogWarning("obsolete. set sourceObject directly", gameObject);
				sourceObject = audioSource.gameObject;
        	}
        	else {
				sourceObject = gameObject;
        	}
        }

        if (soundEffectDefinition == null) {
			// The parent AudioSource is only looked up when no definition is set, since the
			// definition path in PlaySound does not read it.
			if (findAudioSource) {
				if (audioSource == null) {
					Debug.LogWarning(gameObject.name + " GetComponentInParent<AudioSource>()", gameObject);

					audioSource = GetComponentInParent<AudioSource>();
				}
			}
        }

		if (menu == null) {
			if (playWhen == PlayWhen.MenuTransitionOn || playWhen == PlayWhen.MenuTransitionOff) {

				Debug.LogWarning(gameObject.name + " GetComponent<UIMenu>()", gameObject);

				menu = GetComponent<UIMenu>();
			}
		}

		// These subscriptions are removed in OnDestroy, not OnDisable, so menu events still reach
		// this component while it is disabled.
		if (menu != null) {
			menu.onActivated += MenuOnTransitionOn;
			menu.onTransitionOff += MenuOnTransitionOff;
		}
    }

    public UIMenu menu;

    void OnDestroy () {
		if (menu != null) {
			menu.onActivated -= MenuOnTransitionOn;
			menu.onTransitionOff -= MenuOnTransitionOff;
		}
    }

	public GameObject sourceObject;


	bool started;

    void Start() {

        AttemptPlay(PlayWhen.OnStart);

        // This runs after the OnStart play, so without a definition the blend starts from the
        // AudioSource's volume rather than the value PlaySound set.
        if (audioSource != null && soundEffectDefinition == null) {
            volume = volumeTarget = audioSource.volume;
        }

        // Unity calls OnEnable before Start, while started is still false, so that first call
        // returns early; this replays it once Start has handled OnStart.
        if (!started) {
            started = true;
            OnEnable();
        }
        started = true;
    }

	void OnEnable() {

		if (!started) {
			return;
		}
        
        AttemptPlay(PlayWhen.OnEnable);

        // cam is only refreshed on enable. Visibility plays and screen-space scaling are skipped
        // while it is null.
        if (HeroCamera.Instance != null) {
            cam = HeroCamera.Instance.cameraNode;
        }
    }

    public void OnCollisionEnter(Collision collision) {

        // The impact scale is stored for the clip path of PlaySound. With an empty curve, the
        // previous value is kept.
        if (collisionImpactSpeedVolumeScale != null && collisionImpactSpeedVolumeScale.length > 0) {
            collisionVolumeScale = collisionImpactSpeedVolumeScale.Evaluate(collision.relativeVelocity.magnitude);
        }

        AttemptPlay(PlayWhen.OnCollision);
    }



    public void OnInputDown(UIElementInputData element) {

        AttemptPlay(PlayWhen.OnInputDown);
        AttemptPlay(PlayWhen.OnInput);
    }

    public void OnInputUp(UIElementInputData element) {

        AttemptPlay(PlayWhen.OnInputUp);
        AttemptPlay(PlayWhen.OnInput);
    }

    public void Stop() {
        // Halts pending repeats and volume updates, but the current instance keeps playing.
        activated = false;
        CancelInvoke();
    }

	void OnDisable() {

        playcount = 0;

        // Releases this component's reservation. Looping sounds are stopped, while others are left
        // to finish.
        if (soundEffectInstance != null && reserved) {
            reserved = false;
            soundEffectInstance.Release();

            if (soundEffectInstance.AudioSource.loop) {
                soundEffectInstance.Stop();
            }
            soundEffectInstance = null;
        }
    }

	public float AttemptPlay(PlayWhen current) {
		if ( playWhen == current) {
            // Cancelling first means a new trigger replaces any pending repeat Invoke instead of
            // adding another one.
            CancelInvoke();
			return Play ();
		}   
		return 0f;
	}


    public void BlendVolume(float target, float duration) {
        if (duration <= 0f) {
            volumeTarget = volume = target;
            return;
        }

        volumeTarget = target;
		// The rate is chosen so that MoveTowards in Update reaches the target in duration seconds:
		// going from 1 to 0.2 over 2 s gives 0.4 per second.
		volumeBlendSpeed = Mathf.Abs(((volumeTarget - volume)) / duration);
    }    

	void SetVolume(float newVolume) {
		// Example: volume 0.8 with on-screen 0.5, speed 1 and animation 1 gives 0.4. Changes
		// smaller than 0.05 from the last applied value are dropped.
		var newGlobalVolume = newVolume * onScreenVolumeScale * currentVelocityVolumeScale * animationVolumeScalar;
		if (Mathf.Abs(lastVolume - newGlobalVolume) < .05f) {
			return;
		}
		lastAnimationVolumeScalar = animationVolumeScalar;
		lastVolume = newGlobalVolume;
		if (soundEffectInstance != null) soundEffectInstance.Volume = newGlobalVolume;
	}

	float lastAnimationVolumeScalar;
    Vector3 lastPosition;

	public bool enableUpdate = true;

	void Update() {

      if (!enableUpdate) {
         return;
      }

		if (!activated) {
			return;
		}

		// Nothing is recomputed unless a scaling mode is on or animationVolumeScalar has changed
		// since it was last applied, and this also pauses BlendVolume progress.
		// lastAnimationVolumeScalar starts at 0, so a scalar of 1 counts as changed.
		if (!speedVolumeScaling && !screenSpaceVolumeScaling && lastAnimationVolumeScalar == animationVolumeScalar) {
			return;
		}

		if (soundEffectInstance == null) {
			return;
		}

		if (speedVolumeScaling && velocityVolumeScale != null && velocityVolumeScale.length > 0) {
            
            // Distance moved since the previous Update, multiplied by
            // TimeController.inverseDeltaTime. The curve's output is then approached at
            // speedVolumeBlendSpeed per second.
            float speed = Vector3.Distance (transform.position, lastPosition) * TimeController.inverseDeltaTime;
            lastPosition = transform.position;          

            currentVelocityVolumeScale = Mathf.MoveTowards(currentVelocityVolumeScale, velocityVolumeScale.Evaluate(speed) , speedVolumeBlendSpeed * Time.deltaTime);
		} 

		if (screenSpaceVolumeScaling && cam != null && soundEffectInstance != null) {

			// An OutsideViewportFactor of 0 gives full volume, 0.2 gives half, and 0.4 or more
			// gives silence.
			onScreenVolumeScale = Mathf.InverseLerp(0.4f, 0f, cam.OutsideViewportFactor(soundEffectInstance.transform.position)); 
		}

        volume = Mathf.MoveTowards(volume, volumeTarget, volumeBlendSpeed * Time.deltaTime);

        SetVolume(volume);
	}

	public void PlaySoundEffect(SoundEffectDefinition soundEffectDefinition) {
		 PlaySound(soundEffectDefinition);
	}

    public void PlayProxyClip(SoundEffectDefinition soundEffectDefinition) {
        PlaySoundEffect(soundEffectDefinition);
    }

	float PlaySound(SoundEffectDefinition definition) { 

		// play specific definitions that are assigned (historically just PlaySoundEffect)
		if (definition != null) {

            // stop any reserved instance in favor of the new instance
            if (soundEffectInstance != null && reserved) {
                // The old reservation is released before being replaced; the old instance is only
                // stopped if its definition loops.
                reserved = false;
                soundEffectInstance.Release();

                if (soundEffectInstance.definition != null && soundEffectInstance.definition.loop) {
                    soundEffectInstance.Stop();
                }

                soundEffectInstance = null;
            }

			soundEffectInstance = SoundEffectManager.Play(definition, sourceObject);

            if (soundEffectInstance == null) {
                return 0f;
            }

            reserved = true;
            soundEffectInstance.Reserve();

            volume = volumeTarget = soundEffectInstance.Volume;
			SetVolume(volume); 


			float length = soundEffectInstance.Length;


			// Repeats by invoking Play by name, which goes back through PlaySound and schedules
			// the next repeat. A repeatDelay of zero or less falls back to the definition's delay.
			if (definition.repeat) {
				float repeatDelay = definition.repeatDelay.RandomRange();

                if (repeatDelay <= 0f) {
                    Debug.LogWarning("repeat delay not set", definition.gameObject);
                    repeatDelay = definition.delay.RandomRange();
                }

                Invoke("Play", repeatDelay);
			}
			return length;
		}

		// Clip path: a random entry from clips, falling back to the AudioSource's clip.
		AudioClip clip = clips.GetRandomElement();

		if (clip == null && audioSource != null) {
			clip = audioSource.clip;
		}

		if (clip == null) {
			return 0f;
		}

		volume = volumeTarget = collisionVolumeScale * currentVelocityVolumeScale;

        // Unlike the definition path, this path always stops the previously reserved instance.
        if (soundEffectInstance != null && reserved) {
            reserved = false;
            soundEffectInstance.Release();

                soundEffectInstance.Stop();

            soundEffectInstance = null;
        }

		soundEffectInstance = SoundEffectManager.Play(clip, sourceObject);

        if (soundEffectInstance == null) {
            return 0f;
        }

        reserved = true;
        soundEffectInstance.Reserve();
            
		soundEffectInstance.Output = output;
		// Output and the on-screen factor are applied once here; after that, Update sets volume
		// through SetVolume.
		soundEffectInstance.Volume = volume * onScreenVolumeScale;


		return soundEffectInstance.Length;
	}



	float Play() {

		// playcount is reset only in OnDisable, so a repeat Invoke is also blocked after the first
		// play.
		if (canPlayMultipleTimes == false && playcount > 0) {
			return 0f;
		}

		playcount++;
        activated = true;
		return PlaySound(soundEffectDefinition);
	}
}
