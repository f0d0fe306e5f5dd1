/*
 * The static checkpoint is the most recent trigger across all instances. TriggerCheckpoint moves
 * the hero there, respawns it, reapplies that trigger's spline, attach point and state, then fires
 * its onResume.
 */
using UnityEngine;

// Puts the hero into a movement state (and onto a spline); the last one triggered is the checkpoint the hero respawns at.
public class HeroMovementStateTrigger : HeroEnvironmentTrigger
{
	static HeroMovementStateTrigger checkpoint;

	public HeroAnimationStates triggerState = HeroAnimationStates.Run;
	public HeroAnimationStates overrideReviveState = HeroAnimationStates.None;
	public Spline followSpline;
	public Transform attachPoint;

	public override void OnTrigger(Hero hero)
	{
		if (hero == null)
		{
			return;
		}

		// Set before Apply and base.OnTrigger, so a TriggerCheckpoint called from an onTrigger
		// handler already returns the hero here.
		checkpoint = this;
		Apply(hero, triggerState);
		base.OnTrigger(hero);
	}

	void Apply(Hero hero, HeroAnimationStates state)
	{
		if (followSpline != null)
		{
			hero.SetFollowSpline(followSpline);
		}
		if (attachPoint != null)
		{
			hero.SetAttachPoint(attachPoint);
		}
		hero.TriggerAnimationState(state);
	}

	public static void TriggerCheckpoint(bool alive = true)
	{
		Hero hero = Hero.GetHero();
		if (hero == null)
		{
			return;
		}

		if (alive)
		{
			hero.ArmourController.Revive();
		}

		if (checkpoint != null)
		{
			hero.transform.position = checkpoint.transform.position;
		}

		hero.Respawn();

		if (checkpoint != null)
		{
			// overrideReviveState, when it is not None, replaces triggerState only on respawn.
			HeroAnimationStates state = checkpoint.overrideReviveState != HeroAnimationStates.None ? checkpoint.overrideReviveState : checkpoint.triggerState;
			checkpoint.Apply(hero, state);
			checkpoint.Resume(hero);
		}
	}
}
