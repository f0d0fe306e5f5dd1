/*
 * Plays start, loop and end audio for the LevelSequence on the same object, preferring SoundEffect
 * components and otherwise using clips on the listed AudioSources. The loop's volume and pitch
 * follow curves evaluated at currentTime. currentTime resets on each start and advances by scaled
 * frame time only while the sequence runs unpaused. Pause, resume and reset act on loopingSource.
 */
using UnityEngine;

public class SequenceAudio : MonoBehaviour
{
	public float timeScale = 1f;

	public SoundEffect startSoundEffect;

	public SoundEffect loopSoundEffect;

	public SoundEffect endSoundEffect;

	[Space]
	public bool delayLoopByStartClipTime;

	public AnimationCurve volumeOverTime;

	public AnimationCurve pitchOverTime;

	public bool endSequence;

	[Space]
	[Header("Obsolete")]
	public AudioSource loopingSource;

	public AudioSource oneShotSource;

	public AudioClip startClip;

	public AudioClip loopingClip;

	public AudioClip endClip;

	private float currentTime;

	private LevelSequence sequence;

	private void Awake()
	{
		if (oneShotSource == null)
		{
			// With no separate one-shot source, the start and end clips share the looping source,
			// and PlayOneShot leaves its assigned clip in place.
			oneShotSource = loopingSource;
		}
		sequence = GetComponent<LevelSequence>();
		sequence.onSequenceStart += SequenceStart;
		sequence.onSequenceComplete += SequenceComplete;
		sequence.onSequencePaused += SequencePaused;
		sequence.onSequenceResumed += SequenceResumed;
		sequence.onSequenceReset += SequenceReset;
	}

	private void SetLoopingVariables()
	{
		if (!(loopingSource != null))
		{
			return;
		}
		if (volumeOverTime != null && volumeOverTime.length > 0)
		{
			loopingSource.volume = volumeOverTime.Evaluate(currentTime);
		}
		if (pitchOverTime != null && pitchOverTime.length > 0)
		{
			loopingSource.pitch = pitchOverTime.Evaluate(currentTime);
		}
	}

	private void SequenceStart(LevelSequence sequence)
	{
		currentTime = 0f;
		if (startSoundEffect != null)
		{
			startSoundEffect.AttemptPlay(PlayWhen.Custom);
		}
		else if (startClip != null && oneShotSource != null)
		{
			oneShotSource.PlayOneShot(startClip);
		}
		if (loopSoundEffect != null)
		{
			loopSoundEffect.AttemptPlay(PlayWhen.Custom);
			// From here on, pause, resume, reset and curve updates act on the effect's own source.
			loopingSource = loopSoundEffect.audioSource;
		}
		else if (loopingClip != null && loopingSource != null)
		{
			loopingSource.loop = true;
			loopingSource.clip = loopingClip;
			// Applies the curves at time 0 before playback begins.
			SetLoopingVariables();
			if (delayLoopByStartClipTime && startClip != null)
			{
				// Starts the loop when the start clip ends, using its length in seconds.
				loopingSource.PlayDelayed(startClip.length);
			}
			else
			{
				loopingSource.Play();
			}
		}
		if (endSequence)
		{
			sequence.EndSequence();
		}
	}

	private void Update()
	{
		if (sequence.Running && !sequence.Paused)
		{
			// Example: a timeScale of 2 brings the curves to their 3-second point after 1.5 s.
			currentTime += Time.deltaTime * timeScale;
			SetLoopingVariables();
		}
	}

	private void SequenceComplete(LevelSequence sequence)
	{
		// Only a loop started from loopingClip is stopped here.
		if (loopingClip != null && loopingSource != null && loopingSource.isPlaying)
		{
			loopingSource.Stop();
		}
		if (endSoundEffect != null)
		{
			endSoundEffect.AttemptPlay(PlayWhen.Custom);
		}
		else if (endClip != null && oneShotSource != null)
		{
			oneShotSource.PlayOneShot(endClip);
		}
	}

	private void SequencePaused(LevelSequence sequence)
	{
		if (loopingSource != null)
		{
			loopingSource.Pause();
		}
	}

	private void SequenceResumed(LevelSequence sequence)
	{
		if (loopingSource != null)
		{
			loopingSource.Play();
		}
	}

	private void SequenceReset(LevelSequence sequence)
	{
		if (loopingSource != null)
		{
			loopingSource.Stop();
		}
		if (oneShotSource != null)
		{
			oneShotSource.Stop();
		}
	}
}
