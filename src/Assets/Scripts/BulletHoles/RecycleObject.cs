/*
 * Recycles a game object after a delay derived from what it carries: particle lifetime, sound
 * length, animation clip, blink length or a set timeout. Awake fills in missing references and
 * computes the longest and shortest of those durations. Start arms a countdown with one of them
 * unless the mode is Custom, and Update ticks it down in scaled or real time. Recycle acts once
 * until Start clears its flag, then either hands the object to ObjectPoolManager or just
 * deactivates it.
 */
using UnityEngine;

public class RecycleObject : MonoBehaviour
{
	// recycle when
	public bool onEmitterLifetime = true;
	public bool onSoundEnd = true;
	public bool onAnimationEnd = true;
	/// <summary>
	/// The timeout field joins the duration candidates only when this is set.
	/// </summary>
	public bool onTimeout = false;
	public float timeout;
	public bool realtime = false;
	
	// recycle type
	public bool pooled = true;
	
	// references
	public AnimationClip animationClip;
	public AudioSource audioSource;
	public SoundEffect soundEffect;
	public SharedParticleEmitter sharedEmitter;
	public ParticleSystem emitter;
	
	// for setting timed recycle properties
	public Blinker blinker;
	public RendererExtra rendererExtra;
	
	/// <summary>
	/// Selects ObjectPoolManager.SpeedPool over DestroyPooled, and makes Start restart
	/// speedAnimator and Recycle disable it.
	/// </summary>
	public bool fastPool = false;
	public Animator speedAnimator;
	
	public enum RecycleWhen
	{
		Longest,
		Shortest,
		Custom,
	}
	
	/// <summary>
	/// Longest uses the largest duration. Shortest and Custom both keep the smallest; Custom only
	/// skips the automatic countdown, so callers must use RecycleInSeconds.
	/// </summary>
	public RecycleWhen recycleWhen = RecycleWhen.Longest;
	
	float delay;
	float delayLongest;
	float delayShortest;
	
	bool recycled;
	bool autoRecycle;
	
	public float GetDelay()
	{
		return delay;
	}
	
	public float GetDelayLongest()
	{
		return delayLongest;
	}
	
	public float GetDelayShortest()
	{
		return delayShortest;
	}
	
	void OnEndOfLevelAutoPool()
	{
		Recycle();
	}

	void CalculateDelay()
	{
		// A SoundEffect is looked up first; an AudioSource is looked up only if that fails.
		if(onSoundEnd && soundEffect == null && audioSource == null)
		{
			Debug.LogWarning(name + " RecycleObject GetComponent<SoundEffect>", gameObject);
			
			soundEffect = GetComponent<SoundEffect>();
			if(soundEffect == null)
			{
				audioSource = GetComponent<AudioSource>();
			}
		}
		
		if(onEmitterLifetime && sharedEmitter == null)
		{
			Debug.LogWarning(name + " RecycleObject GetComponent<SharedParticleEmitter>", gameObject);
			
			sharedEmitter = GetComponent<SharedParticleEmitter>();
		}
		
		if(blinker != null)
		{
			if(rendererExtra == null)
			{
				rendererExtra = GetComponent<RendererExtra>();
			}
		}
		
		if(onEmitterLifetime && emitter == null)
		{
			if(sharedEmitter != null)
			{
				// A shared emitter supplies its prefab's ParticleSystem, so the lifetime is read
				// from the prefab.
				emitter = sharedEmitter.particleSystemPrefab;
			}
			else
			{
				Debug.LogWarning(name + " RecycleObject GetComponent<ParticleSystem>", gameObject);
				emitter = GetComponent<ParticleSystem>();
			}
		}
		
		// find the longest and shortest  delays
		float longestDelay = 0.0f;
		float shortestDelay = 0.0f;
		
		bool foundAny = false;
		
		// Starts at float.MaxValue and is lowered by each source, so it ends as the shortest
		// duration. For example, a 2 s emitter and a 0.5 s sound give longest 2 and shortest 0.5.
		float maxDelay = float.MaxValue;
		
		// found a particle being held onto for this recycler
		if(onEmitterLifetime && emitter != null)
		{
			longestDelay = Mathf.Max(longestDelay, emitter.main.startLifetime.constantMax);
			maxDelay = Mathf.Min(maxDelay, emitter.main.startLifetime.constantMax);
			foundAny = true;
		}
		
		// found a sound effect being held onto
		if(onSoundEnd)
		{
			if(soundEffect != null)
			{
				float length = soundEffect.GetMaxLength();
				
				longestDelay = Mathf.Max(longestDelay, length);
				maxDelay = Mathf.Min(maxDelay, length);
				foundAny = true;
			}
			else
			if(audioSource != null)
			{
				longestDelay = Mathf.Max(longestDelay, audioSource.clip.length);
				maxDelay = Mathf.Min(maxDelay, audioSource.clip.length);
				foundAny = true;
			}
		}
		
		// Counts whenever a clip is assigned, whatever onAnimationEnd says.
		if(animationClip != null)
		{
			longestDelay = Mathf.Max(longestDelay, animationClip.length);
			maxDelay = Mathf.Min(maxDelay, animationClip.length);
			foundAny = true;
		}
		
		if(blinker != null)
		{
			longestDelay = Mathf.Max(longestDelay, blinker.Length());
			maxDelay = Mathf.Min(maxDelay, blinker.Length());
			foundAny = true;
		}
			
		// user sepcified timeout found. i.e. they don't just want to use the sound and blinker times
		if(onTimeout)
		{
			longestDelay = Mathf.Max(longestDelay, timeout);	
			maxDelay = Mathf.Min(maxDelay, timeout);
			foundAny = true;
		}
		
		delayShortest = maxDelay;
		delayLongest = longestDelay;
		
		// If no source was found, maxDelay is still float.MaxValue. The branch below sets it to 0
		// in the non-Longest modes, so the object recycles on the first Update.
		delay = maxDelay;
		
		if(recycleWhen == RecycleWhen.Longest)
		{
			delay = longestDelay;
		}
		else
		{			
			if(!foundAny)
			{
				delayShortest = 0;
				delay = 0;
			}
		}
	}
		
	void OnDisable()
	{
		// Drops any pending countdown, so it does not resume when the object is enabled again.
		autoRecycle = false;
	}
	
	void Awake()
	{
		// Durations are fixed here; sources changed after Awake are not reflected.
		CalculateDelay();
	}
	
	void Start()
	{
		recycled = false;
		
		if(recycleWhen != RecycleWhen.Custom)
		{
			RecycleInSeconds(delay);
		}
		
		if(blinker != null)
		{
			if(rendererExtra != null)
			{
				Blinker.Blink(blinker, rendererExtra);
			}
		}
		
		if(fastPool)
		{
			if(speedAnimator != null)
			{
				speedAnimator.enabled = true;
				// Replays the current state from normalized time 0.
				int shortNameHash = speedAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash;
				speedAnimator.Play(shortNameHash, 0, 0);
			}
		}
	}
	
	/// <summary>
	/// Recycle this instance.
	/// </summary>
	public void Recycle()
	{
		// Stops a second trigger, such as the end-of-level call after the timer, from pooling the
		// object twice.
		if(recycled)
		{
			return;
		}
		
		recycled = true;
		
		if(pooled)
		{		
			if(fastPool)
			{
				if(speedAnimator != null)
				{
					speedAnimator.enabled = false;
				}
	
				ObjectPoolManager.SpeedPool(gameObject);
			}
			else
			{
				ObjectPoolManager.DestroyPooled(gameObject);
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	// poor man's Invoke. only one OnSomething activation happens at a time so no need to Invoke
	void Update()
	{
		if(autoRecycle)
		{
			recycleTimer -= realtime ? TimeController.deltaRealtime : Time.deltaTime;
			
			if(recycleTimer <= 0)
			{
				autoRecycle = false;
				Recycle();
			}
		}
	}
	
	/// <summary>
	/// Recycle the object in a delay in seconds.
	/// </summary>
	/// <param name='delaySeconds'>
	/// The delay in seconds.
	/// </param>
	public void RecycleInSeconds(float delaySeconds)
	{
		autoRecycle = true;
		// Replaces any countdown already running.
		recycleTimer = delaySeconds;
	}
		
	float recycleTimer;
	
	public void OnDrawGizmos()
	{
		if(fastPool)
		{
			// lookup animator if we haven't got one already
			if(speedAnimator == null && onAnimationEnd)
			{
				// Runs during editor gizmo drawing and fills speedAnimator from the children.
				speedAnimator = GetComponentInChildren<Animator>();
			}
		}
	}
}
