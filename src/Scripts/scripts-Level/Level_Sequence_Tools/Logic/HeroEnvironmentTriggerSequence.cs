/*
 * When started, fires every HeroEnvironmentTrigger component on its own object for the current
 * hero, then ends. A set blocking trigger delays this until that trigger has fired more times than
 * this sequence has run.
 */
using UnityEngine;

public class HeroEnvironmentTriggerSequence : LevelSequence
{
	[Header("Blocking Trigger")]
	public HeroEnvironmentTrigger blockingTrigger = null;

	private int triggerCount;

	public HeroEnvironmentTriggerSequence ()
	{
		onSequenceStart += Trigger;
		onSequenceReset += OnReset;
		onSequenceEnd += OnEnded;
	}

	private void OnReset (LevelSequence sequence)
	{
		// Clearing the count makes the blocking trigger gate again from zero.
		triggerCount = 0;
	}

	private void OnEnded (LevelSequence sequence)
	{
	}



	private bool CanTrigger {
		get {
			// Example: the blocking trigger has fired once and triggerCount is 0, so this fires
			// now. The next run needs a second blocking fire.
			return blockingTrigger == null || blockingTrigger.TriggeredCount > triggerCount;
		}
	}

	private void Trigger (LevelSequence sequence)
	{
		if (CanTrigger)
		{
			TriggerTriggers ();
		}
		else
		{
			blockingTrigger.onTrigger += DelayForWaitTrigger;
			blockingTrigger.onResume += DelayForWaitTrigger;
		}
	}

	private void DelayForWaitTrigger (Hero hero)
	{
		// Removing both handlers means the first of either event fires the triggers only once.
		blockingTrigger.onTrigger -= DelayForWaitTrigger;
		blockingTrigger.onResume -= DelayForWaitTrigger;
		TriggerTriggers ();
	}

	private void TriggerTriggers ()
	{
		triggerCount++;

		HeroEnvironmentTrigger[] triggers = GetComponents<HeroEnvironmentTrigger>();

		foreach (HeroEnvironmentTrigger trigger in triggers)
		{
			trigger.OnTrigger (Hero.GetHero());
		}

		EndSequence ();
	}
}
