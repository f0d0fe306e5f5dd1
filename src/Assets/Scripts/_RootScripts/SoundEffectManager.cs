/*
 * Keeps static pools of SoundEffectInstance voices: single-source instances for plain sounds, and
 * five-source instances for definitions with simultaneous sounds. The Play overloads check the
 * definition and pick a voice through GetSoundInstance, then start it. A voice is reused if
 * inactive, stolen once the definition's voice limit is reached, or newly created. Awake pre-fills
 * both pools and records the manager for Play2DSound. LateUpdate updates the active voices, counts
 * them in activeEffects, and cleans up the ones that have finished. UI sounds are forwarded to
 * UIMenuManager.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class SoundEffectManager : MonoBehaviour
{
    /// <summary>
    /// Number of instances Awake creates in each pool.
    /// </summary>
    static int preAllocateSoundInstanceCount = 40;
    static int preAllocateSimSoundInstanceCount = 4;
    static List<SoundEffectInstance> soundInstances = new List<SoundEffectInstance>(preAllocateSoundInstanceCount);
    static List<SoundEffectInstance> simSoundInstances = new List<SoundEffectInstance>(preAllocateSimSoundInstanceCount);
    /// <summary>
    /// Round-robin cursors, one per pool, used only when stealing is disabled.
    /// </summary>
    static int lastInstanceIndex = 0;
    static int lastSimInstanceIndex = 0;

    /// <summary>
    /// New instances are parented under AudioController's object when one exists, and get
    /// sourceCount AudioSources.
    /// </summary>
    static SoundEffectInstance CreateSoundEffectInstance(string name, int sourceCount, List<SoundEffectInstance> list)
    {
        SoundEffectInstance newInstance = (new GameObject(name)).AddComponent<SoundEffectInstance>();
        list.Add(newInstance);

        if (AudioController.GetInstance() != null)
        {
            newInstance.transform.parent = AudioController.GetInstance().transform;
        }
        newInstance.Initialise(sourceCount);
        return newInstance;
    }

    /// <summary>
    /// Counts the active instances in the matching pool that play the given definition.
    /// </summary>
    int GetVoiceCount(SoundEffectDefinition definition)
    {
        List<SoundEffectInstance> instanceList = soundInstances;
        if (definition != null && definition.simaltaniousSounds.Length > 0)
            instanceList = simSoundInstances;
        
        int count = 0;
        for (int i = 0; i < instanceList.Count; ++i)
        {
            if (!instanceList[i].IsActive)
                continue;
            if (instanceList[i].definition != definition)
                continue;
            ++count;
        }
        return count;
    }

    /// <summary>
    /// Definitions with simultaneous sounds draw from the five-source pool. All others, including
    /// null for plain clips, draw from the single-source pool.
    /// </summary>
    public static SoundEffectInstance GetSoundInstance(SoundEffectDefinition definition)
    {
        SoundEffectInstance firstInactiveSoundInstance = null;
        
        bool standardSound = true;

        int index = lastInstanceIndex; 
        List<SoundEffectInstance> instanceList = soundInstances;
        if (definition != null && definition.simaltaniousSounds != null && definition.simaltaniousSounds.Length > 0)
        {
            index = lastSimInstanceIndex;
            standardSound = false;
            instanceList = simSoundInstances;
        }

        int instanceListCount = instanceList.Count;
        // With stealing disabled, the scan goes round-robin from just after the last index handed
        // out and returns the first inactive instance. With 40 instances and the cursor at 39, the
        // scan starts at 0. If every instance is busy, a new one is appended.
        if (stealBehaviourDisabled)
        {
            for (int i = 0; i < instanceListCount; ++i)
            {
                ++index;
                if (index >= instanceListCount)
                    index = 0;

                var instance = instanceList[index];
                if (!instance.IsActive)
                {
                    if (standardSound)
                        lastInstanceIndex = index;
                    else
                        lastSimInstanceIndex = index;
                    return instance;
                }
            }

            if ( standardSound )
            {
                if ( debugSoundEffectsManager )
                    Debug.LogWarning("New Sound Instance");
                return CreateSoundEffectInstance("SoundInstance", 1, instanceList);
            }
            else
            {
                if ( debugSoundEffectsManager )
                    Debug.LogWarning("New Sim Sound Instance");
                return CreateSoundEffectInstance("SimSoundInstance", 5, instanceList);
            }            
        }

        SoundEffectInstance oldestInstance = null;
        int voiceCount = 0;
        // In a single pass this finds the first inactive instance. Among active instances with the
        // same definition, it also counts them and tracks the one with the earliest startTime.
        for (int i = 0; i < instanceListCount; ++i)
        {
            var instance = instanceList[i];
            if (!instance.IsActive)
            {
                // take the first, but keep searching
                if (firstInactiveSoundInstance == null)
                    firstInactiveSoundInstance = instance;
                continue;
            }

            // A null definition has no voice limit, so only inactive slots matter.
            if (definition == null)
                continue;

            if (instance.definition != definition )
                continue;

            if (oldestInstance == null || oldestInstance.startTime > instance.startTime)
                oldestInstance = instance;
            ++voiceCount;
        }

        // At or above voiceLimit, both steal modes return the earliest-started instance of this
        // definition, which the caller restarts. For example, with voiceLimit 2 and two copies
        // playing, the older copy is reused. DoNotPlay returns null. With a voiceLimit of 0 and
        // nothing playing, the steal modes return null as well.
        if ( definition != null && voiceCount >= definition.voiceLimit )
        {
            switch (definition.steal)
            {
                case StealBehaviour.LowestPriority:
                    return oldestInstance;
                case StealBehaviour.Oldest:
                    return oldestInstance;
                case StealBehaviour.DoNotPlay:
                    return null;
            }
        }

        // There is no cap: when no instance is inactive, a new one is appended to the pool.
        if (firstInactiveSoundInstance == null)
        {
            // got to the end, create a new one
            if (standardSound)
            {
                Debug.LogWarning("New Sound Instance");
                return CreateSoundEffectInstance("SoundInstance", 1, instanceList);
            }
            else
            {
                Debug.LogWarning("New Sim Sound Instance");
                return CreateSoundEffectInstance("SimSoundInstance", 5, instanceList);
            }            
        }
        return firstInactiveSoundInstance;
    }

    void Awake()
    {
        for (int i = 0; i < preAllocateSoundInstanceCount; ++i)
        {
            CreateSoundEffectInstance("SoundInstance", 1, soundInstances);
        }
        for (int i = 0; i < preAllocateSimSoundInstanceCount; ++i)
        {
            CreateSoundEffectInstance("SimSoundInstance", 5, simSoundInstances);
        }
        manager = this;
    }

    public int activeEffects;
    /// <summary>
    /// Walks both pools. Active instances follow their sources. Instances that are inactive but
    /// still enabled get CleanUp, which disables them, so each is cleaned only once. Null entries
    /// are skipped.
    /// </summary>
    void LateUpdate()
    {
        activeEffects = 0;
        for (int i = 0; i < soundInstances.Count; ++i)
        {
            if (soundInstances[i] == null)
                continue;

            if (soundInstances[i].IsActive)
            {
                ++activeEffects;
                soundInstances[i].UpdateInstance();
            }
            else if (soundInstances[i].enabled)
            {
                soundInstances[i].CleanUp();
            }
        }
        for (int i = 0; i < simSoundInstances.Count; ++i)
        {
            if (simSoundInstances[i] == null)
                continue;

            if (simSoundInstances[i].IsActive)
            {
                ++activeEffects;
                simSoundInstances[i].UpdateInstance();
            }
            else if (simSoundInstances[i].enabled)
            {
                simSoundInstances[i].CleanUp();
            }
        }
    }
    void OnDestroy()
    {
        Debug.Log("Sound Instance Count " + soundInstances.Count.ToString());
        Debug.Log("Sim Sound Instance Count " + simSoundInstances.Count.ToString());
    }

    /// <summary>
    /// Returns 0 when no voice was obtained.
    /// </summary>
    public static float GetLength(SoundEffectInstance soundInstance)
    {
        if (soundInstance == null)
            return 0.0f;
        return soundInstance.Length;
    }

    static bool debugSoundEffectsManager = false;
    static bool stealBehaviourDisabled = false;
    const int MaxDepth = 1;

    /// <summary>
    /// Takes either a SoundEffectDefinition or an AudioClip. Clips skip ShouldPlay and voice limits
    /// and use AudioController's default source settings.
    /// </summary>
    public static SoundEffectInstance Play(Object clipOrDefinition, GameObject sourceObject = null)
    {
        var definition = clipOrDefinition as SoundEffectDefinition;
        if (definition != null)
        {
            return Play(definition, sourceObject);
        }
        else
        {
            var clip = clipOrDefinition as AudioClip;
            SoundEffectInstance instance = GetSoundInstance(null);
            instance.PlayStandard(clip, AudioController.DefaultAudioSourceSettings, sourceObject);
            return instance;
        }
    }

    /// <summary>
    /// Returns null for a null definition, when ShouldPlay refuses, or when the voice limit blocks
    /// playback. Global sounds, and sounds without a source object, are attached to
    /// AudioController's object.
    /// </summary>
    public static SoundEffectInstance Play(SoundEffectDefinition definition, GameObject sourceObject = null, float delay = 0.0f, float depth = 0.0f)
    {
        if (definition == null)
            return null;
        
        if (!SoundEffectDefinition.ShouldPlay(definition))
            return null;

        float dirlength = 0.0f;

        if (sourceObject == null || definition.attachType == AttachType.Global)
        {
            sourceObject = AudioController.GetInstance().gameObject;
        }

        SoundEffectInstance instance = PlayStandard(definition, sourceObject, delay);

        if (instance != null)
            instance.Length = Mathf.Max(instance.Length, dirlength);
        return instance;
    }

    public static SoundEffectInstance Play(SoundEffectDefinition definition, Vector3 position, float delay = 0.0f, float depth = 0.0f)
    {
        if (definition == null)
            return null;

        if (!SoundEffectDefinition.ShouldPlay(definition))
            return null;

        float dirlength = 0.0f;

        // The instance is placed at the given position with no source object, so it does not
        // follow anything.
        SoundEffectInstance instance = PlayStandard(definition, position, delay);

        if (instance != null)
            instance.Length = Mathf.Max(instance.Length, dirlength);
        return instance;
    }

    private static SoundEffectInstance PlayStandard(SoundEffectDefinition definition, GameObject sourceObject, float delay = 0.0f)
    {
        SoundEffectInstance newInstance = GetSoundInstance(definition);
        if (newInstance != null)
        {
            newInstance.PlayStandard(definition, sourceObject, delay);
        }
        return newInstance;
    }

    private static SoundEffectInstance PlayStandard(SoundEffectDefinition definition, Vector3 position, float delay = 0.0f)
    {
        SoundEffectInstance newInstance = GetSoundInstance(definition);

        if (newInstance != null)
        {
            // The position is set before PlayStandard, which moves the instance only when it is
            // given a source object.
            newInstance.transform.position = position;
            newInstance.PlayStandard(definition, null, delay);
        }
        return newInstance;
    }

    /// <summary>
    /// A definition with a source object plays as a world sound. Other definitions and all clips go
    /// to UIMenuManager.
    /// </summary>
    public static void PlayUISound(Object clipOrDefinition, GameObject sourceObject = null)
    {
        SoundEffectDefinition definition = clipOrDefinition as SoundEffectDefinition;
        if (definition != null)
        {
            if (sourceObject != null)
            {
                Play(definition, sourceObject);
                return;
            }
            UIMenuManager.PlayUISound(definition);
            return;
        }
        var clip = clipOrDefinition as AudioClip;
        PlayUISound(clip);
    }
    public static void PlayUISound(AudioClip uiSound)
    {
        UIMenuManager.PlayUISound(uiSound);
    }

    static SoundEffectManager manager = null;
    public AudioSource AudioSource2D = null;
    /// <summary>
    /// Plays through the manager's shared 2D AudioSource as a one-shot, outside the pools. It does
    /// nothing before a manager has awoken or when the clip is null.
    /// </summary>
    public static void Play2DSound(AudioClip sound2D)
    {
        if (manager != null && sound2D != null)
        {
            manager.AudioSource2D.PlayOneShot(sound2D);
        }
    }
}
