/*
 * One pooled sound voice: a GameObject with one or more AudioSource components that
 * SoundEffectManager hands out and reuses. Initialise creates the sources. PlayStandard configures
 * and starts the first source from either a clip or a SoundEffectDefinition, and starts extra
 * sources for a definition's simultaneous sounds. It also records the start time, start frame and
 * total Length. IsActive tells the manager whether the voice is busy. The manager calls
 * UpdateInstance while the voice is active and CleanUp once it is not. Reserving keeps the voice
 * active regardless of playback until Release.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundEffectInstance : MonoBehaviour
{
    /// <summary>
    /// startTime and startFrame begin far in the past so that a fresh instance reads as inactive.
    /// </summary>
    public float startTime = -100.0f;
    public int startFrame = -100;
    /// <summary>
    /// The number of entries in AudioSources, counting from index 0, that the current sound uses.
    /// Volume, Output, Pitch, Stop and Play touch only these.
    /// </summary>
    public int activeAudioSourceCount;
    public AudioSource[] AudioSources = null;
    public SoundEffectDefinition definition = null;
    public GameObject sourceObject = null;
    public Transform sourceTransform = null;
    /// <summary>
    /// Seconds from the play call until the last clip ends, including its delay and divided by its
    /// pitch.
    /// </summary>
    public float Length = 0;
    public AttachType attachType = AttachType.Global;
    bool reserved = false;

    public bool IsPlaying { get { return (AudioSources.Length == 0) ? false : AudioSources[0].isPlaying; } }
    public AudioSource AudioSource { get { return AudioSources[0]; } }
    public bool IsActive
    {
        get
        {
             // The instance is active while reserved, while source 0 plays, during the first two
             // frames after startFrame, or until 0.1 s after startTime. A delayed start sets
             // startTime in the future, so the instance also stays active throughout the delay.
             return reserved || (IsPlaying || Time.frameCount <= 2 + startFrame || Time.time < startTime + 0.1f);
        }
    }

    /// <summary>
    /// Disables the component and all sources and drops their clips and the definition. A reserved
    /// instance is left untouched.
    /// </summary>
    public void CleanUp()
    {
        if(reserved)
        {
            Debug.LogError("should this happen?");
            return;
        }

        enabled = false;
        for (int i = 0; i < AudioSources.Length; ++i)
        {
            AudioSources[i].clip = null;
            AudioSources[i].enabled = false;
        }
        definition = null;
    }

    public float Volume
    {
        get { return AudioSources[0].volume; }
        set
        {
            for (int i = 0; i < activeAudioSourceCount; ++i)
                AudioSources[i].volume = value;
        }
    }

    public AudioMixerGroup Output
    {
        get { return AudioSources[0].outputAudioMixerGroup; }
        set
        {
            for (int i = 0; i < activeAudioSourceCount; ++i)
                AudioSources[i].outputAudioMixerGroup = value;
        }
    }
    
    public float Pitch
    {
        get { return AudioSources[0].pitch; }
        set
        {
            for (int i = 0; i < activeAudioSourceCount; ++i)
                AudioSources[i].pitch = value;
        }
    }

    public void Stop()
    {
        // A reserved instance keeps its definition and source references. Only sources that are
        // currently playing get stopped and disabled.
        if (!reserved)
        {
            definition = null;
            sourceObject = null;
            sourceTransform = null;
        }

        for (int i = 0; i < activeAudioSourceCount; ++i)
        {
            if (AudioSources[i].isPlaying)
            {
                AudioSources[i].Stop();
                AudioSources[i].enabled = false;
            }
        }
    }

    public void Reserve()
    {
        reserved = true;
    }
    public void Release()
    {
        reserved = false;
    }

    /// <summary>
    /// Restarts every active source with its current settings. Passing true reserves the instance,
    /// so IsActive stays true after playback ends.
    /// </summary>
    public void Play(bool reserve = false)
    {
        enabled = true;
        reserved = reserve;
        for (int i = 0; i < activeAudioSourceCount; ++i)
        {
            AudioSources[i].enabled = true;
            AudioSources[i].Play();
        }
    }

    /// <summary>
    /// Adds sourceCount AudioSource components to this GameObject. The other members index
    /// AudioSources, so this runs before any play call.
    /// </summary>
    public void Initialise(int sourceCount = 1)
    {
        AudioSources = new AudioSource[sourceCount];
        for (int i = 0; i < sourceCount; ++i)
        {
            AudioSources[i] = gameObject.AddComponent<AudioSource>();
            AudioSources[i].playOnAwake = false;
        }
    }

    public void PlayStandard(AudioClip newClip, SoundEffectDefinition settings, GameObject source = null, float playDelay = 0.0f)
    {
        enabled = true;
        // Bookkeeping is reset first, so a null clip returns early with activeAudioSourceCount at
        // 0.
        activeAudioSourceCount = 0;
        Length = 0;
        startTime = 0;
        startFrame = 0;
        sourceObject = null;
        sourceTransform = null;
        definition = null;

		if (newClip == null)
            return;

        ++activeAudioSourceCount;

        // Plain clips always use Attached, whereas definitions supply their own attachType.
        attachType = AttachType.Attached;
        sourceObject = source;
        startTime = Time.time;
        startFrame = Time.frameCount;
        if (sourceObject != null)
        {
            sourceTransform = sourceObject.transform;
            transform.position = sourceTransform.position;
        }

        SoundEffectDefinition.SetAudioSourceSettings(settings, AudioSource, false);
        if (AudioSource.clip != newClip)
            AudioSource.clip = newClip;

        float delay = playDelay;
        if (delay > 0.0f)
        {
            AudioSource.enabled = true;
            // With a delay, startTime moves to when the sound is scheduled to begin.
            startTime = Time.time + delay;
            AudioSource.PlayDelayed(delay);
        }
        else
        {
            // For an immediate start, the source is stopped, rewound to 0 and started at zero
            // volume, and then its configured volume is restored.
            AudioSource.Stop();

            float volume = AudioSource.volume;
            AudioSource.volume = 0.0f;
            AudioSource.time = 0.0f;
            AudioSource.enabled = true;
            AudioSource.Play();
            AudioSource.volume = volume;
        }
        // Example: a delay of 0.5 and a 2 s clip at pitch 2 give a Length of 1.5.
        Length = delay + (newClip.length / AudioSource.pitch);
    }

    public void PlayStandard(SoundEffectDefinition newDefinition, GameObject source = null, float playDelay = 0.0f)
    {
        enabled = true;
        activeAudioSourceCount = 0;
        Length = 0;
        startTime = 0;
        startFrame = 0;
        sourceObject = null;
        sourceTransform = null;
        definition = null;

        // SetAudioSourceSettings configures source 0 from the definition and returns the clip to
        // play. A null clip ends the call with no active sources.
        AudioClip newClip = SoundEffectDefinition.SetAudioSourceSettings(newDefinition, AudioSource, true);
        if (newClip == null)
            return;

        ++activeAudioSourceCount;

        definition = newDefinition;

        attachType = definition.attachType;
        sourceObject = source;
        startTime = Time.time;
        startFrame = Time.frameCount;
        // Stamps the definition with the frame it last played on.
        definition.LastPlayedFrame = startFrame;
        if (sourceObject != null)
        {
            sourceTransform = sourceObject.transform;
            transform.position = sourceTransform.position;
        }

        if (definition.loop && sourceTransform == null)
            Debug.LogError("no owner of looping sound!");

        // The definition's random delay is added to the caller's delay.
        float delay = definition.delay.RandomRange() + playDelay;
        if (delay > 0.0f)
        {
            AudioSource.enabled = true;
            startTime = Time.time + delay;
            AudioSource.PlayDelayed(delay);
        }
        else
        {
            AudioSource.Stop();

            float volume = AudioSource.volume;
            AudioSource.volume = 0.0f;
            AudioSource.time = 0.0f;
            AudioSource.enabled = true;
            AudioSource.Play();
            if (volume == 0.0f)
            {
                AudioSource.volume = volume;
            }
            AudioSource.volume = volume;
		}

        // Extra sounds use sources 1 and upward, and any beyond the instance's source count are
        // skipped. An entry whose settings yield no clip does not use up a source. A five-source
        // instance therefore plays at most four extra sounds.
        if (definition.simaltaniousSounds!= null && definition.simaltaniousSounds.Length > 0)
        {
            int count = 1;
            for (int i = 0; i < definition.simaltaniousSounds.Length; ++i)
            {
                if (count > AudioSources.Length-1)
                    break;

                var audioSource = AudioSources[count];
                AudioClip simClip = SoundEffectDefinition.SetAudioSourceSettings(definition.simaltaniousSounds[i], audioSource, true);
                if (simClip == null)
                    continue;

                ++activeAudioSourceCount;

                // Each extra sound draws its own delay from the main definition's range, not from
                // its own.
                float simDelay = definition.delay.RandomRange() + playDelay;
                if (simDelay > 0.0f)
                {
                    audioSource.enabled = true;
                    audioSource.PlayDelayed(simDelay);
                }
                else
                {
                    audioSource.Stop();
                    
                    float volume = audioSource.volume;
                    audioSource.volume = 0.0f;
                    audioSource.time = 0.0f;
                    audioSource.enabled = true;
                    audioSource.Play();
                    audioSource.volume = volume;
				}

                Length = Mathf.Max(Length, simDelay + (simClip.length / audioSource.pitch));
                ++count;
            }
        }
        // Length ends up as the latest end time among all the clips that were started.
        Length = Mathf.Max(Length, delay + (newClip.length / AudioSource.pitch));
    }

    /// <summary>
    /// Attached instances follow their source's position. If the source is null or destroyed and
    /// the definition loops, the instance stops and releases itself.
    /// </summary>
    public void UpdateInstance()
    {
        if (attachType == AttachType.Attached)
        {
            if (sourceTransform != null)
            {
                transform.position = sourceTransform.position;
            }
            else if (definition != null && definition.loop)
            {
                Stop();
                Release();
            }
        }
    }
}
