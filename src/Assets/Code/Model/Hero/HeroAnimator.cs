/*
 * Relays animation footstep events to the Hero on this object or a parent, looked up in Awake.
 */
using UnityEngine;

public class HeroAnimator : MonoBehaviour
{
	private Hero hero;

	public Hero Hero
	{
		get
		{
			if (hero == null)
			{
				hero = GetComponentInParent<Hero>();
			}
			return hero;
		}
	}

	private void Awake()
	{
		hero = GetComponentInParent<Hero>();
	}

	public void OnFootstep(int index)
	{
		if (hero != null)
		{
			hero.OnFootstep(index);
		}
	}
}
