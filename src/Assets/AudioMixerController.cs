/*
 * Drives three exposed AudioMixer parameters (level sound-effect volume, music volume and low-pass
 * cutoff) by blending each from its previous value to a target over a duration. Static methods
 * work through the one instance stored in Awake, and they do nothing while it is null. Setters
 * only record the previous value, target, start time and duration. Update does the interpolation
 * and writes to the mixer each frame until the current value equals the target.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioMixerController : MonoBehaviour
{
	private static AudioMixerController instance;

	public AudioMixer mixer;

	public AudioMixerGroup defaultSoundEffectGroup;

	private float blendFXDuration = 1f;

	private float changeFXTime;

	private float targetFXVolume;

	private float previousFXVolume;

	private float currentFXVolume;

	private float blendMusicDuration = 1f;

	private float changeMusicTime;

	private float targetMusicVolume;

	private float previousMusicVolume;

	private float currentMusicVolume;

	private float blendLowPassFilterDuration = 1f;

	private float changeLowPassFilterTime;

	private float targetLowPassFilterFrequency;

	private float previousLowPassFilterFrequency;

	private float currentLowPassFilterFrequency;

	private static float defaultLowPassFilterFrequency;

	private const string levelSoundVolumeParameter = "LevelSFXVolume";

	private const string musicVolumeParameter = "MusicVolume";

	private const string lowPassFrequencyParameter = "LowPassFrequency";

	/// <summary>
	/// Set when pausing forced the effect volume to -80, so the first unpaused frame rewrites the
	/// blended value even if current already equals target.
	/// </summary>
	private bool setPaused;

	public static AudioMixerGroup DefaultSoundEffectGroup
	{
		get
		{
			if (instance != null)
			{
				return instance.defaultSoundEffectGroup;
			}
			return null;
		}
	}

	private void Awake()
	{
		instance = this;
		if (AudioTheme.CurrentTheme != null)
		{
			SetMusicMixerVolume(AudioTheme.CurrentTheme.musicBalance, 0.5f);
		}
		AudioTheme.onAudioThemeChanged += OnAudioThemeChange;
		// The mixer's starting cutoff becomes the blend's start, its target and the static
		// default, so no filter blend runs until a setter changes the target, and
		// StopLowPassFilterEffect returns to this value.
		mixer.GetFloat("LowPassFrequency", out targetLowPassFilterFrequency);
		currentLowPassFilterFrequency = (previousLowPassFilterFrequency = targetLowPassFilterFrequency);
		defaultLowPassFilterFrequency = targetLowPassFilterFrequency;
	}

	private void OnAudioThemeChange(AudioTheme theme)
	{
		SetMusicMixerVolume(theme.musicBalance, 2f);
	}

	private void Start()
	{
		LevelController.onLevelStart += LevelSoundsOn;
		LevelController.onLevelComplete += LevelSoundsOff;
	}

	private void LevelSoundsOn()
	{
		previousFXVolume = currentFXVolume;
		changeFXTime = Time.time;
		// Blends effects up to 0 dB over blendFXDuration, timed in scaled Time.time, starting from
		// wherever the previous blend had reached.
		targetFXVolume = 0f;
	}

	private void LevelSoundsOff()
	{
		previousFXVolume = currentFXVolume;
		changeFXTime = Time.time;
		targetFXVolume = -80f;
	}

	private void Update()
	{
		// Pausing writes -80 once and returns, and nothing is updated while paused. Music and
		// filter blends are timed in real time, so a blend whose duration elapsed during the pause
		// jumps to its target.
		if (TimeController.Paused && !setPaused)
		{
			setPaused = true;
			mixer.SetFloat("LevelSFXVolume", -80f);
			return;
		}
		if (!TimeController.Paused)
		{
			if (setPaused || currentFXVolume != targetFXVolume)
			{
				// InverseLerp clamps t to 0..1. Example: a change at time 10 from -80 to 0 with a
				// 1 s blend gives -40 at 10.5 and exactly 0 from 11 on, which stops the writes.
				float t = Mathf.InverseLerp(changeFXTime, blendFXDuration + changeFXTime, Time.time);
				currentFXVolume = Mathf.Lerp(previousFXVolume, targetFXVolume, t);
				float num = (TimeController.Paused ? 0 : 1);
				mixer.SetFloat("LevelSFXVolume", currentFXVolume * num);
			}
			if (currentMusicVolume != targetMusicVolume)
			{
				// Music uses realtimeSinceStartup, so its blend keeps its pace when Time.timeScale
				// changes.
				float t2 = Mathf.InverseLerp(changeMusicTime, blendMusicDuration + changeMusicTime, Time.realtimeSinceStartup);
				currentMusicVolume = Mathf.Lerp(previousMusicVolume, targetMusicVolume, t2);
				mixer.SetFloat("MusicVolume", currentMusicVolume);
			}
			if (currentLowPassFilterFrequency != targetLowPassFilterFrequency)
			{
				float t3 = Mathf.InverseLerp(changeLowPassFilterTime, blendLowPassFilterDuration + changeLowPassFilterTime, Time.realtimeSinceStartup);
				currentLowPassFilterFrequency = Mathf.Lerp(previousLowPassFilterFrequency, targetLowPassFilterFrequency, t3);
				mixer.SetFloat("LowPassFrequency", currentLowPassFilterFrequency);
			}
			setPaused = false;
		}
	}

	public static void StopLowPassFilterEffect(float blendDuration = 1f)
	{
		if (instance != null)
		{
			instance.SetLowPassFilterFrequency(defaultLowPassFilterFrequency, blendDuration);
		}
	}

	public static void StartLowPassFilterEffect(float blendDuration = 1f)
	{
		if (instance != null)
		{
			instance.SetLowPassFilterFrequency(800f, blendDuration);
		}
	}

	public static void RestoreMusicMixerVolumeStaticDelayed(float delay)
	{
		if (instance != null)
		{
			// Cancels any earlier delayed restore so only the latest delay counts. The string must
			// match the public method's name below.
			instance.CancelInvoke();
			instance.Invoke("RestoreMusicMixerVolumeStaticInvoked", delay);
		}
	}

	public void RestoreMusicMixerVolumeStaticInvoked()
	{
		RestoreMusicMixerVolumeStatic();
	}

	public static void RestoreMusicMixerVolumeStatic(float blendDuration = 1f)
	{
		if (instance != null)
		{
			// A direct restore overrides any pending delayed one, and without a theme the music
			// target is 0.
			instance.CancelInvoke();
		}
		if (instance != null && AudioTheme.CurrentTheme != null)
		{
			instance.SetMusicMixerVolume(AudioTheme.CurrentTheme.musicBalance, blendDuration);
		}
		else if (instance != null)
		{
			instance.SetMusicMixerVolume(0f, blendDuration);
		}
	}

	public static void SetMusicMixerVolumeStatic(float newVolume, float blendDuration = 1f)
	{
		if (instance != null)
		{
			instance.CancelInvoke();
			instance.SetMusicMixerVolume(newVolume, blendDuration);
		}
	}

	public void SetMusicMixerVolume(float newVolume, float blendDuration = 1f)
	{
		blendMusicDuration = blendDuration;
		previousMusicVolume = currentMusicVolume;
		changeMusicTime = Time.realtimeSinceStartup;
		targetMusicVolume = newVolume;
		// Mathf.InverseLerp returns 0 when both bounds are equal, so with zero duration Update
		// would keep the previous value; copying the target makes the change take effect at once.
		if (blendDuration <= 0f)
		{
			previousMusicVolume = targetMusicVolume;
		}
	}

	public void SetLowPassFilterFrequency(float newFrequency, float blendDuration = 1f)
	{
		blendLowPassFilterDuration = blendDuration;
		previousLowPassFilterFrequency = currentLowPassFilterFrequency;
		changeLowPassFilterTime = Time.realtimeSinceStartup;
		targetLowPassFilterFrequency = newFrequency;
		if (blendDuration <= 0f)
		{
			previousLowPassFilterFrequency = targetLowPassFilterFrequency;
		}
	}
}
