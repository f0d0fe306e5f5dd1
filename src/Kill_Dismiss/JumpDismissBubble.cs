/*
 * Dismisses the attached speech bubble the first time the hero jumps while the bubble's sequence
 * is running. The hero's jump event is hooked when the sequence starts, and unhooked when it ends,
 * pauses or resets, when the object is destroyed, or after the first jump. The hero field is both
 * the saved reference and the flag that stops a second subscription.
 */
using UnityEngine;

public class JumpDismissBubble : MonoBehaviour 
{
	SequencedSpeechBubble bubble;
	Hero hero;

	void Awake () 
	{
		bubble = GetComponent<SequencedSpeechBubble> ();

		bubble.onSequenceStart += OnStart;
		bubble.onSequenceEnd += OnEnd;
		// Pause and reset are treated like end, so jumps made outside an active sequence do not
		// dismiss the bubble.
		bubble.onSequencePaused += OnEnd;
		bubble.onSequenceReset += OnEnd;
	}

	void OnStart(LevelSequence sequence)
	{
		if (hero == null)
		{
			hero = Hero.GetHero ();
			hero.onJump += OnJump;
		}
	}

	void OnEnd(LevelSequence sequence)
	{
		if (hero != null)
		{
			hero.onJump -= OnJump;
			hero = null;
		}
	}

	void OnDestroy()
	{
		if (hero != null)
		{
			hero.onJump -= OnJump;
			hero = null;
		}
	}
	void OnJump ()
	{
		if (bubble != null)
		{
			bubble.ManualDismiss ();
		}

		// Unhooks after the first jump, so the bubble is dismissed only once for each sequence
		// start.
		if (hero != null)
		{
			hero.onJump -= OnJump;
			hero = null;
		}
	}
}
