/*
 * Holds the settings for one sound effect (volume and pitch ranges, mixer group, pan, spatial and
 * rolloff values, clip list, play rules) and copies them onto an AudioSource through static
 * helpers. SetAudioSourceSettings is the main path: it picks a clip with SelectClip, draws a fresh
 * pitch and volume, resolves the mixer group and maps Custom rolloff to Linear. ShouldPlay gates
 * each play by frame and by an accumulated chance stored on the definition. Because the component
 * runs in edit mode, Preview and the gizmo code can audition the sound in the editor at a chosen
 * distance from the main camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[ExecuteInEditMode]
public class SoundEffectDefinition : MonoBehaviour
{
	/// <summary>
	/// ShouldPlay compares this with Time.frameCount to drop a second non-looping play in the same
	/// frame; it is not set here.
	/// </summary>
	public int LastPlayedFrame { get; set; }

	[MinMaxRange( 0f, 1f)]
	public MinMaxValue volumeRange = new MinMaxValue(1f, 1f);
    /// <summary>
    /// Each read draws a new random value, so two reads can give different results.
    /// </summary>
    public float RandomPitch { get { return pitchRange.RandomRange(); } }
    public float Volume { get { return volumeRange.RandomRange(); } }

	[Header("Pitch")]
	[MinMaxRange( 0f, 2f)]
	public MinMaxValue pitchRange = new MinMaxValue(1f, 1f);

	[Header("Mix")]
	public AudioMixerGroup audioMixerGroup;

    [Header("Pan")]
	[AdvancedRangeAttribute( -1f, 1f, "left", "right")]
	public float panStereo;

	[Header("Spatial Settigns")]
	[AdvancedRangeAttribute( 0f, 1f, "2D", "3D")]
	public float spatialBlend;



	public AudioRolloffMode rolloffMode = AudioRolloffMode.Linear;
	public MinMaxValue rolloffDistance = new MinMaxValue(30f, 500f);

	[Range(0f, 1f)]
	public float dopplerLevel;

	[Range(0f, 1f)]
	public float spread;

	[Header("Sound Clips")]
	public ClipSelectionType clipSelectionMethod;
	public List<AudioClip> clips;

	[Space]
	[Button("Preview")]
	public bool preview;

	[Button("Stop")]
	public bool stop;

	[Button("Select Prefab")]
	public bool selectPrefab;

	[Header("Simaltanious Sounds")]
	public SoundEffectDefinition[] simaltaniousSounds;

	[Header("Play Behaviour")]
	public bool loop;

	[MinMaxRange( 0f, 30f)]
	public MinMaxValue delay = new MinMaxValue(0f, 0f);
	[MinMaxRange( 0f, 30f)]
	public MinMaxValue repeatDelay = new MinMaxValue(0f, 0f);
	public bool repeat;
	[Range(0f, 1f)]
	public float playChance = 1f;
	public bool onePlayPerFrame = true;
    
	/// <summary>
	/// Carries leftover probability between ShouldPlay calls.
	/// </summary>
	float accumulatedChance;

	[Header("Stealing")]
	public StealBehaviour steal = StealBehaviour.LowestPriority;
	public int voiceLimit = 3;
	public AttachType attachType;
	[Range(0,256)]
	public int priority = 128;

	public static AudioSource LastPlayedAudioSource;

	// -------------------------------
	// Preview

    float cachedLongestLength = -1f;
	/// <summary>
	/// Limits GetMaxLength to one level of nested simultaneous sounds, which also stops definitions
	/// that reference each other from recursing forever.
	/// </summary>
	const int MaxDepth = 1;
	
    static bool debugSound;
    public static bool DebugSound
    {
        get
        {
            return debugSound && DebugMajorMayhem.IsDebugBuild;
        }
    }

	[Range(0f, 1f)]
    public float previewDistanceScalar;
    public float previewDistance;

	public AudioClip previousClip;

	[Button("Save Changes")]
	public bool applyChanges;

	[Button("Revert Changes")]
	public bool revertChanges;

    /// <summary>
    /// Resets the preview to the near end of the rolloff range.
    /// </summary>
    void Awake()
    {
        previewDistanceScalar = 0f;
        previewDistance = rolloffDistance.Min;
    }

    void Update()
    {
        // Outside play mode, Custom rolloff is switched back to Linear every frame, matching how
        // SetAudioSourceSettings treats it.
        if (!Application.isPlaying && rolloffMode == AudioRolloffMode.Custom)
        {
            rolloffMode = AudioRolloffMode.Linear;
        }
    }

	/// <summary>
	/// Returns delay.Max plus the longest clip scaled by pitchRange.Min, e.g. clips of 2s and 3s,
	/// delay max 0.5, pitch min 0.8 gives 0.5 + 3 * 0.8 = 2.9. A positive result is cached for
	/// good, so later edits to clips or ranges are not seen; a zero result is recomputed on every
	/// call. When clips is null, simultaneous sounds are not checked either.
	/// </summary>
	public float GetMaxLength(int depth = 0) {
		if (cachedLongestLength > 0f) {
			return cachedLongestLength;
		}

		float max = 0f;
		if (clips != null) {
			for (int i = 0; i < clips.Count; i++) {
				if (clips[i] != null) {
					max = Mathf.Max(max, clips[i].length);
				}
			}

			if (simaltaniousSounds != null && depth < MaxDepth) {
				for (int i = 0; i < simaltaniousSounds.Length; i++) {
					if (simaltaniousSounds[i] != null) {
						// The child's value already includes its own delay and pitch scaling.
						max = Mathf.Max(max, simaltaniousSounds[i].GetMaxLength(depth + 1));
					}
				}
			}
		}
		else {
			return 0f;
		}

		cachedLongestLength = delay.Max + (max * pitchRange.Min);
		return cachedLongestLength;
	}

	/// <summary>
	/// Removes stopped sources and keeps playing ones up to voiceLimit times the simultaneous-sound
	/// count. For example, a limit of 3 with 2 sounds keeps 6 and removes the rest; with loop set,
	/// every source is removed.
	/// </summary>
	void Preview()
    {
		AudioSource[] sound = GetComponents<AudioSource>();
        int count = 0;
		AudioSource result = null;
		for (int i = 0; i < sound.Length; i++) {
			if (sound[i].isPlaying) {
                count++;
				if (count > voiceLimit * simaltaniousSounds.Length || loop) {
                    DestroyImmediate(sound[i]);
				}
			}
			else {
				DestroyImmediate(sound[i]);
			}
		}
		
		// Adds one fresh source for this definition and one for each non-null simultaneous sound.
		result = gameObject.AddComponent<AudioSource>();
        SetAudioSourceSettings(this, result);
		result.Play();
		
		for (int i = 0; i < simaltaniousSounds.Length; i++) {
			if (simaltaniousSounds[i] == null) {
				continue;
			}
			result = gameObject.AddComponent<AudioSource>();
            SetAudioSourceSettings(simaltaniousSounds[i], result);
			result.Play();
		}
    }


    void OnDrawGizmosSelected()
    {
		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere(transform.position, 0.5f);

	    previewDistance = rolloffDistance.Lerp(previewDistanceScalar);

	    // Moves the object itself along the main camera's forward vector so the preview is heard
	    // at previewDistance.
	    transform.position = Camera.main.transform.position + Camera.main.transform.forward * previewDistance;
    }
	// -------------------------------

	public int previousClipIndex = -1;

	/// <summary>
	/// An empty list returns null and a single clip is returned without touching previousClipIndex.
	/// With RandomNoRepeat and more than two clips, it draws from the first Count-1 indices and
	/// moves a hit on the previous index up by one, so the previous index is never returned. With
	/// two clips, any clip can repeat.
	/// </summary>
	public AudioClip SelectClip()
    {
		if (clips.Count == 0) { 
			return null;
		}
		if (clips.Count == 1) { 
			return clips[0];
		}

		AudioClip result = null;

		switch (clipSelectionMethod) {
			case ClipSelectionType.RandomNoRepeat: {
					if (previousClipIndex >= 0 && clips.Count > 2) {
						int i = 0;
						i = Random.Range(0, clips.Count-1);
						if (i == previousClipIndex) { 
							i++;
						}
						previousClipIndex = i;

					}
					else {
						previousClipIndex = Random.Range(0, clips.Count);
					}
					result = clips[previousClipIndex];
				break;

            }
			case ClipSelectionType.Sequential: {
					// Wraps to the start: with 3 clips, index 2 becomes 3 % 3 = 0, and the reset
					// value -1 becomes 0.
					previousClipIndex++;
                    previousClipIndex %= clips.Count;
					result = clips[previousClipIndex];
				break;
            }
			case ClipSelectionType.SequentialManualReset: {
					// Stays on the last clip until ResetClipSelection sets the index back to -1.
					previousClipIndex++;
                    previousClipIndex = Mathf.Clamp(previousClipIndex, 0, clips.Count-1);
					result = clips[previousClipIndex];
				break;
            }
		}

		previousClip = result;

		// A null result while clips exist means the list holds a null entry.
		if (result == null && clips.Count > 0) {
			Debug.LogError("Null clip in definition: " + name, gameObject);
		}
		return previousClip;
	}

	public static void ResetClipSelection(SoundEffectDefinition definition) {
		if (definition != null) {
			definition.previousClip = null;
			definition.previousClipIndex = -1;
		}
	}

	
	public static AudioClip GetRandomClip(SoundEffectDefinition definition, AudioClip defaultClip)
    {
        if (definition != null)
        {
            return definition.SelectClip();
        }
        return defaultClip;
    }
	
	/// <summary>
	/// The default taken from defaultClips (null when the list is empty) is only used when
	/// definition is null.
	/// </summary>
	public static AudioClip GetRandomClip(SoundEffectDefinition definition, List<AudioClip> defaultClips)
    {
		return GetRandomClip(definition, (defaultClips.Count == 0) ? null : defaultClips.GetRandomElement());
    }

	public static float GetRandomPitch(SoundEffectDefinition definition, float defaultPitch)
    {
        if (definition != null)
        {
            return definition.RandomPitch;
        }
        return defaultPitch;
    }
	
	public static float GetVolume(SoundEffectDefinition definition, float defaultVolume)
    {
        if (definition != null)
        {
            return definition.Volume;
        }
        return defaultVolume;
    }

	public static AudioMixerGroup GetAudioMixerGroup(SoundEffectDefinition definition)
	{
		if (definition != null && definition.audioMixerGroup != null)
		{
			return definition.audioMixerGroup;
		}
		// Falls back to the mixer group in AudioController's default settings.
		Debug.Log("Mixer group not set in definition: " + definition.name);
		return AudioController.DefaultAudioSourceSettings.audioMixerGroup;
	}

	
	/// <summary>
	/// Even with setClip false, SelectClip still runs and advances sequential selection.
	/// </summary>
	public static AudioClip SetAudioSourceSettings(SoundEffectDefinition definition, AudioSource source, bool setClip = true)
	{
		if (source == null)
		{
			return null;
		}
		
		if (definition == null)
		{
			source.clip = null;
			return null;
		}

		AudioClip clip = GetRandomClip(definition, source.clip);

		if (setClip) {
			if(source.clip != clip) {
				source.clip = clip;
			}
		}

		// Each call draws a new pitch and volume from the ranges.
		source.pitch = definition.RandomPitch;

		AudioMixerGroup mixerGroup = GetAudioMixerGroup(definition);
		if (source.outputAudioMixerGroup != mixerGroup) {
			source.outputAudioMixerGroup = mixerGroup;
		}

		source.volume = definition.Volume;

		source.panStereo = definition.panStereo;
		source.spatialBlend = definition.spatialBlend;

        // Custom rolloff is not passed on; the source gets Linear, with a warning only when
        // DebugSound is on.
        if (definition.rolloffMode == AudioRolloffMode.Custom)
        {
            source.rolloffMode = AudioRolloffMode.Linear;
            if (DebugSound)
            {
                Debug.LogWarning("AudioRolloffMode.Custom not supported. Setting to Linear");
            }
        }
        else
        {
            source.rolloffMode = definition.rolloffMode;
        }

		source.spread = definition.spread;
		source.dopplerLevel = definition.dopplerLevel;
		source.minDistance = definition.rolloffDistance.Min;
		source.maxDistance = definition.rolloffDistance.Max;

		source.priority = definition.priority;
		source.loop = definition.loop;

		return source.clip;
	}


    /// <summary>
    /// The same-frame check is skipped for looping definitions.
    /// </summary>
    public static bool ShouldPlay(SoundEffectDefinition definition)
    {
        if (definition.loop == false && definition.onePlayPerFrame && definition.LastPlayedFrame == Time.frameCount)
        {
            return false;
        }

        if (definition.playChance < 1f) {
			// Adds a uniform amount between 0 and twice playChance, then plays once the total
			// reaches 1 - playChance and subtracts 1. For example, with chance 0.25, adding 0.4
			// stays below 0.75; adding 0.45 more makes 0.85, so it plays and the total drops to
			// -0.15.
			definition.accumulatedChance += Random.value * 2f * definition.playChance;
            if (1f - definition.playChance > definition.accumulatedChance) {
                return false;
            }
            definition.accumulatedChance -= 1f;
            return true;
        }

        return true;
    }
}
