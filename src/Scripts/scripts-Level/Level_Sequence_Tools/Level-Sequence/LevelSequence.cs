/*
 * Runs a tree of level sequences built from child GameObjects. Each sequence delays its start and
 * end through a queue of timed actions that Update advances only while the hero is alive and the
 * sequence is not paused. When running, it starts its sub-sequences either one after another or in
 * parallel batches, subject to optional limits. It counts their ends through their onSequenceEnd
 * events and then repeats or ends itself. Initialise must run first, which Awake does, so that the
 * child list and those subscriptions exist.
 */
using System.Collections.Generic;

using UnityEngine;

[DisallowMultipleComponent]
public class LevelSequence : MonoBehaviour
{
	public enum SubSequenceOrdering
	{
		SceneHierarchyOrder,
		AlphabeticalOrder,
		RandomOrder,
	}

	public enum SubSequenceExecution
	{
		Sequential,
		Simultaneous,
	}

	/// <summary>
	/// subSequenceLimit applies only with limitSubSequences, and subSequenceSimultaneousLimit only
	/// with limitSimultaneousSubSequences.
	/// </summary>
	public int subSequenceLimit = 1;
	public int subSequenceSimultaneousLimit = 2;

	[Header("Sequence")]
	public SubSequenceOrdering subSequenceOrdering;
	public SubSequenceExecution subSequenceExecution;
	public bool startSelf = false;
	public bool endSelf = false;
	public bool repeat = false;
	public bool disabledOnFirstPlay = false;

	[Header("Limits")]
	public bool limitSubSequences = false;
	public bool staggerSimultaneousLimit = false;
	public bool limitSimultaneousSubSequences = false;

	/// <summary>
	/// Shared by every initialised instance, so ForceEndCurrentSequences ends every sequence that
	/// is running at that moment.
	/// </summary>
	private static System.Action forceEndDebugEvent;

	public static void ForceEndCurrentSequences()
	{
		if (forceEndDebugEvent != null)
		{
			forceEndDebugEvent();
		}
	}

	private bool IsDisabledForFirstPlay()
	{
		return disabledOnFirstPlay && !LevelController.CurrentLevel.IsComplete;
	}

	public LevelSequence ParentSequence { get { return parentSequence; } }

	public bool Running { get; set; }
	public bool Ended { get; set; }
	public bool Paused { get; set; }

	private int currentSubSequenceIndex = 0;
	private int endedSubSequenceCount = 0;

	/// <summary>
	/// Uses the limited count, so with limitSubSequences only the first subSequenceLimit children
	/// are counted.
	/// </summary>
	public int ProgressLeft { get { return GetSubSequenceCount() - endedSubSequenceCount; } }

	[Header("Delay Timers")]
	public MinMaxValue startDelay = new MinMaxValue (0f, 0f);
	public MinMaxValue endDelay = new MinMaxValue (0f, 0f);

	public System.Action<LevelSequence> onSequenceInitialised;
	public System.Action<LevelSequence> onSequenceStart;
	public System.Action<LevelSequence> onSequencePaused;
	public System.Action<LevelSequence> onSequenceResumed;
	public System.Action<LevelSequence> onSequenceReset;
	public System.Action<LevelSequence> onSequenceProgressed;
	public System.Action<LevelSequence> onSequenceEnd;
	public System.Action<LevelSequence> onSequenceComplete;

	[Header("Sub Sequences")]
	public List<LevelSequence> subSequences = new List<LevelSequence> ();

	private LevelSequence parentSequence;

	private bool initialised;

	private void ForceEndSequence()
	{
		if (Running)
		{
			EndSequence ();
		}
	}

	private void Initialise ()
	{
		// Subscribes each time Initialise runs, before the initialised check below.
		forceEndDebugEvent += ForceEndSequence;

		Running = false;
		Ended = false;
		Paused = false;

		if (initialised)
		{
			return;
		}
		initialised = true;

		subSequences.Clear ();

		// Only direct children are gathered; deeper descendants are collected by their own
		// parent's Initialise.
		for (int i = 0; i < transform.childCount; i++)
		{
			LevelSequence[] subSeqs = transform.GetChild(i).GetComponents<LevelSequence> ();
			if (subSeqs != null && subSeqs.Length > 0)
			{
				for (int j = 0; j < subSeqs.Length; j++)
				{
					if (subSeqs[j].enabled && !subSeqs[j].IsDisabledForFirstPlay())
					{
						subSequences.Add (subSeqs[j]);
					}
				}
			}
		}

		// Walking backwards lets RemoveAt drop entries without skipping any, and each kept child
		// is linked and initialised recursively before ordering.
		for (int i = subSequences.Count - 1; i >= 0; i--)
		{
			LevelSequence subSequence = subSequences[i];

			if (subSequence == null || !subSequence.enabled || subSequence.IsDisabledForFirstPlay())
			{
				subSequences.RemoveAt(i);
			}

			if (subSequence != null)
			{
				subSequence.parentSequence = this;
				subSequence.Initialise ();
			}
		}

		switch (subSequenceOrdering)
		{
			case SubSequenceOrdering.AlphabeticalOrder:
				subSequences.Sort((LevelSequence first, LevelSequence second) => { return first.gameObject.name.CompareTo(second.gameObject.name); });
				break;
			case SubSequenceOrdering.RandomOrder:
				subSequences.Shuffle();
				break;
		}

		for (int i = subSequences.Count - 1; i >= 0; i--)
		{
			// This subscription is how OnSubSequenceEnd learns of child completions.
			subSequences[i].onSequenceEnd += OnSubSequenceEnd;
		}

		if (onSequenceInitialised != null)
		{
			onSequenceInitialised(this);
		}
	}

	public void Awake()
	{
		if (Application.isPlaying && !IsDisabledForFirstPlay())
		{
			// Awake runs once per component, so the maximum start delay is halved once: (1, 4)
			// becomes (1, 2).
			startDelay.SetMinMax(startDelay.Min, startDelay.Max * 0.5f);

			Initialise();
		}
	}

	private void Start ()
	{
		if (startSelf)
		{
			StartSequence ();
		}
	}

	[System.Serializable]
	private struct DelayedAction
	{
		public float delay;
		public System.Action action;
	}

	/// <summary>
	/// Works as a FIFO queue: only the first entry counts down, so a 2 s start followed by a 1 s
	/// end fires the end 3 s in.
	/// </summary>
	private List<DelayedAction> delayedActions = new List<DelayedAction>(3);

	private void DelayAction(float newDelay, System.Action action)
	{
		DelayedAction newDelayedAction = new DelayedAction();
		newDelayedAction.delay = newDelay;
		newDelayedAction.action = action;

		delayedActions.Add(newDelayedAction);

		// Re-enabling wakes Update, and the immediate call lets a zero delay fire in the same
		// frame.
		enabled = true;
		Update();
	}

	private Hero hero;

	public void Update()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		if (delayedActions.Count == 0)
		{
			enabled = false;
			return;
		}

		// Without a hero, nothing in the queue advances.
		if (hero == null)
		{
			hero = Hero.GetHero();
		}

		if (hero == null)
		{
			return;
		}

		DelayedAction delayedAction = delayedActions[0];

		if (Paused || !hero.IsAlive)
		{
			return;
		}
		else
		{
			// DelayedAction is a struct, so the reduced delay must be written back into the list
			// below.
			delayedAction.delay -= Time.deltaTime;
		}

		if (delayedAction.delay <= 0f)
		{
			delayedActions.RemoveAt(0);
			delayedAction.action();
		}
		else
		{
			delayedActions[0] = delayedAction;
		}
	}

	public void StartSequence ()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		if (Ended && !repeat)
		{
			return;
		}

		if (Running)
		{
			return;
		}

		// Running only becomes true once the start delay has elapsed, in StartSequenceInternal.
		Running = false;
		Ended = false;
		gameObject.SetActive (true);

		currentSubSequenceIndex = 0;
		endedSubSequenceCount = 0;

		float delay = startDelay.RandomRange();
		DelayAction(delay, StartSequenceInternal);
	}

	private void StartSequenceInternal ()
	{
		Running = true;

		// With no children and no start listener there is nothing to wait for, so the sequence
		// ends at once.
		if (onSequenceStart == null && GetSubSequenceCount () == 0)
		{
			EndSequence ();
			return;
		}

		if (onSequenceStart != null)
		{
			onSequenceStart (this);
		}

		currentSubSequenceIndex = 0;
		endedSubSequenceCount = 0;

		switch (subSequenceExecution)
		{

			case SubSequenceExecution.Sequential:
				StartSubSequence (currentSubSequenceIndex);
				break;

			// With a limit of 2: child 0 starts (active 1), StartNextSubSequence moves to index 1
			// (active 2), and the loop stops.
			case SubSequenceExecution.Simultaneous:
				StartSubSequence (currentSubSequenceIndex);
				for (int i = currentSubSequenceIndex; i < GetSubSequenceCount (); i++)
				{
					StartNextSubSequence ();
					if (limitSimultaneousSubSequences && ActiveSubSequenceCount () >= subSequenceSimultaneousLimit)
					{
						break;
					}
				}
				break;

		}

		// With endSelf, the end is queued straight after the children are launched, without
		// waiting for them.
		if (endSelf)
		{
			EndSequence ();
		}
	}

	public int ActiveSubSequenceCount()
	{
		// Started children (index + 1) minus those that have ended; example: index 2 with 1 ended
		// gives 2 active.
		return (currentSubSequenceIndex + 1 - endedSubSequenceCount);
	}

	public void PauseSequence()
	{
		if (!Running)
		{
			return;
		}

		Paused = true;

		// Pausing a child freezes its queued delays, because Update returns early while Paused.
		for (int i = 0; i < subSequences.Count; i++)
		{
			if (subSequences[i].Running || subSequences[i].Ended)
			{
				subSequences[i].PauseSequence();
			}
		}

		if (onSequencePaused != null)
		{
			onSequencePaused(this);
		}
	}

	public void ResumeSequence()
	{
		Paused = false;

		for (int i = 0; i < subSequences.Count; i++)
		{
			if (subSequences[i].Running || subSequences[i].Ended)
			{
				subSequences[i].ResumeSequence();
			}
		}

		if (onSequenceResumed != null)
		{
			onSequenceResumed(this);
		}
	}

	public void ResetSequence()
	{
		Running = false;
		Ended = false;
		Paused = false;

		for (int i = 0; i < subSequences.Count; i++)
		{
			subSequences[i].ResetSequence();
		}

		if (onSequenceReset != null)
		{
			onSequenceReset(this);
		}
	}

	public void CompleteSequence()
	{
		if (onSequenceComplete != null)
		{
			onSequenceComplete(this);
		}
	}

	public void EndSequence()
	{
		// Delegates compare target and method, so a second call while an end is already queued is
		// ignored.
		if (delayedActions.Exists(d => d.action == (System.Action)EndSequenceInternal))
		{
			return;
		}

		float delay = endDelay.RandomRange();
		DelayAction(delay, EndSequenceInternal);
	}

	private void EndSequenceInternal()
	{
		Running = false;
		Ended = true;

		// Running children get their own end delays; their later end events are ignored here
		// because Ended is already true.
		for (int i = 0; i < subSequences.Count; i++)
		{
			if (subSequences[i].Running)
			{
				subSequences[i].EndSequence ();
			}
		}

		if (onSequenceEnd != null)
		{
			onSequenceEnd(this);
		}
	}

	private int GetSubSequenceCount ()
	{
		if (limitSubSequences)
		{
			return Mathf.Min (subSequenceLimit, subSequences.Count);
		}

		return subSequences.Count;
	}

	private void StartNextSubSequence ()
	{
		if (Ended)
		{
			return;
		}

		// The index can reach Count at most, and StartSubSequence ignores that index.
		if (currentSubSequenceIndex >= subSequences.Count)
		{
			return;
		}

		currentSubSequenceIndex++;

		StartSubSequence (currentSubSequenceIndex);
	}

	private void StartSubSequence (int index)
	{
		if (index < subSequences.Count)
		{
			if (!limitSubSequences || index < subSequenceLimit)
			{
				subSequences[index].StartSequence();
			}
		}
	}

	private void OnSubSequenceEnd (LevelSequence subSequence)
	{
		// Children that finish after this sequence has ended do not change its progress.
		if (Ended)
		{
			return;
		}

		endedSubSequenceCount++;

		// Sequential with 3 children: the first end starts index 1, the second starts index 2, and
		// the third (3 ≥ 3 and 3 ≥ 2) repeats or ends the sequence.
		if (endedSubSequenceCount >= GetSubSequenceCount ())
		{
			if (endedSubSequenceCount >= currentSubSequenceIndex)
			{
				if (repeat)
				{
					ResetSequence();
					StartSequence();
				}
				else
				{
					EndSequence();
				}
			}
		}
		else if (subSequenceExecution == SubSequenceExecution.Sequential)
		{
			StartNextSubSequence();
		}
		else if (subSequenceExecution == SubSequenceExecution.Simultaneous && limitSimultaneousSubSequences)
		{
			// Staggered mode waits until the whole batch has ended before launching the next
			// batch; otherwise each ended child is replaced by one new child.
			if (staggerSimultaneousLimit && ActiveSubSequenceCount() == 0)
			{
				for (int i = currentSubSequenceIndex; i < GetSubSequenceCount(); i++)
				{
					StartNextSubSequence();
					if (ActiveSubSequenceCount() >= subSequenceSimultaneousLimit)
					{
						break;
					}
				}
			}
			else if (!staggerSimultaneousLimit)
			{
				StartNextSubSequence();
			}
		}

		if (onSequenceProgressed != null)
		{
			onSequenceProgressed(this);
		}
	}
}
