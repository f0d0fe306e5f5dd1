/*
 * Plays a SoundEffectDefinition through SoundEffectManager when the trigger passed to AttemptPlay
 * matches playWhen; triggers come from start, enable, menu transition and input callbacks. At most
 * one instance stays reserved: the previous one is released before each new play and on disable,
 * and it is stopped then if it loops. Repeating definitions schedule Play by name after each play,
 * and AttemptPlay or Stop cancels the pending repeat.
 */
using UnityEngine;

public class SimpleSoundEffect : MonoBehaviour
{
	[Header("Sound Definition")]
	public SoundEffectDefinition soundEffectDefinition;

	public PlayWhen playWhen;

	public bool canPlayMultipleTimes = true;

	private int playcount;

	private float maxLengthCache = -1f;

	public UIMenu menu;

	public GameObject sourceObject;

	private bool started;

	private bool reserved = true;

	private SoundEffectInstance soundEffectInstance;

	public float GetMaxLength()
	{
		// Only positive lengths are cached, so a zero result is computed again on the next call.
		if (maxLengthCache > 0f)
		{
			return maxLengthCache;
		}
		if (soundEffectDefinition == null)
		{
			return 0f;
		}
		maxLengthCache = soundEffectDefinition.GetMaxLength(0);
		return maxLengthCache;
	}

	private void MenuOnTransitionOn(UIMenuManager.TransitionType transition)
	{
		AttemptPlay(PlayWhen.MenuTransitionOn);
	}

	private void MenuOnTransitionOff(UIMenuManager.TransitionType transition)
	{
		AttemptPlay(PlayWhen.MenuTransitionOff);
	}

	private void Awake()
	{
		if (sourceObject == null)
		{
			sourceObject = base.gameObject;
		}
		if (menu == null && (playWhen == PlayWhen.MenuTransitionOn || playWhen == PlayWhen.MenuTransitionOff))
		{
			Debug.LogWarning(base.gameObject.name + " GetComponent<UIMenu>()", base.gameObject);
			menu = GetComponent<UIMenu>();
		}
		if (menu != null)
		{
			menu.onActivated += MenuOnTransitionOn;
			menu.onTransitionOff += MenuOnTransitionOff;
		}
		if (playWhen == PlayWhen.OnVisible)
		{
			Debug.LogWarning("PlayWhen.OnVisible not supported by SimpleSoundEffect", base.gameObject);
		}
	}

	private void OnDestroy()
	{
		if (menu != null)
		{
			menu.onActivated -= MenuOnTransitionOn;
			menu.onTransitionOff -= MenuOnTransitionOff;
		}
	}

	private void Start()
	{
		AttemptPlay(PlayWhen.OnStart);
		if (!started)
		{
			started = true;
			// On first activation OnEnable runs before Start and is skipped while started is
			// false, so it is called here once to fire the OnEnable trigger.
			OnEnable();
		}
		started = true;
	}

	private void OnEnable()
	{
		if (started)
		{
			AttemptPlay(PlayWhen.OnEnable);
		}
	}

	public void OnInputDown(UIElementInputData element)
	{
		AttemptPlay(PlayWhen.OnInputDown);
		AttemptPlay(PlayWhen.OnInput);
	}

	public void OnInputUp(UIElementInputData element)
	{
		AttemptPlay(PlayWhen.OnInputUp);
		AttemptPlay(PlayWhen.OnInput);
	}

	public void Stop()
	{
		CancelInvoke();
	}

	private void OnDisable()
	{
		// Resets the single-play limit for the next enable.
		playcount = 0;
		if (soundEffectInstance != null && reserved)
		{
			reserved = false;
			soundEffectInstance.Release();
			if (soundEffectInstance.AudioSource.loop)
			{
				soundEffectInstance.Stop();
			}
			soundEffectInstance = null;
		}
	}

	public float AttemptPlay(PlayWhen current)
	{
		if (playWhen != current)
		{
			return 0f;
		}
		CancelInvoke();
		return Play();
	}

	public void PlaySoundEffect(SoundEffectDefinition soundEffectDefinition)
	{
		PlaySound(soundEffectDefinition);
	}

	public void PlayProxyClip(SoundEffectDefinition soundEffectDefinition)
	{
		PlaySoundEffect(soundEffectDefinition);
	}

	private float PlaySound(SoundEffectDefinition definition)
	{
		if (!base.isActiveAndEnabled)
		{
			return 0f;
		}
		if (definition != null)
		{
			// Releases the earlier instance so only one stays reserved, and stops it when its
			// definition loops.
			if (soundEffectInstance != null && reserved)
			{
				reserved = false;
				soundEffectInstance.Release();
				if (soundEffectInstance.definition != null && soundEffectInstance.definition.loop)
				{
					soundEffectInstance.Stop();
				}
				soundEffectInstance = null;
			}
			soundEffectInstance = SoundEffectManager.Play(definition, sourceObject, 0f, 0f);
			if (soundEffectInstance == null)
			{
				return 0f;
			}
			reserved = true;
			soundEffectInstance.Reserve();
			float length = soundEffectInstance.Length;
			if (definition.repeat)
			{
				// Repeats go through Play, which uses soundEffectDefinition and playcount rather
				// than the definition passed here.
				float num = definition.repeatDelay.RandomRange();
				if (num <= 0f)
				{
					Debug.LogWarning("repeat delay not set", definition.gameObject);
					// A repeat delay of zero or less falls back to the definition's delay.
					num = definition.delay.RandomRange();
				}
				Invoke("Play", num);
			}
			return length;
		}
		return 0f;
	}

	private float Play()
	{
		// With canPlayMultipleTimes off, only the first play after enabling runs; later calls and
		// repeats return 0.
		if (!canPlayMultipleTimes && playcount > 0)
		{
			return 0f;
		}
		playcount++;
		return PlaySound(soundEffectDefinition);
	}
}
