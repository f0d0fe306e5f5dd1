using System;
using UnityEngine;

// A level object that acts on the hero when the hero runs into it, or when a sequence fires it.
public class HeroEnvironmentTrigger : MonoBehaviour
{
	public Action<Hero> onTrigger;
	public Action<Hero> onResume;

	public int TriggeredCount { get; private set; }

	public void OnControllerColliderEnter(CharacterController controller)
	{
		Hero hero = controller.GetComponentInParent<Hero>();
		if (hero != null && hero.IsTriggerable)
		{
			OnTrigger(hero);
		}
	}

	public virtual void OnTrigger(Hero hero)
	{
		TriggeredCount++;
		if (onTrigger != null)
		{
			onTrigger(hero);
		}
	}

	protected void Resume(Hero hero)
	{
		if (onResume != null)
		{
			onResume(hero);
		}
	}
}
