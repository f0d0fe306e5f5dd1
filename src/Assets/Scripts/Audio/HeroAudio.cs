/*
 * Holds the hero's sound definitions, one object per action such as jumping, rolling, dying or
 * reloading, plus a footsteps definition. CopyFrom replaces each copied field from another
 * instance, nulls included, while CopyNonNullFrom overwrites a field only when the source value is
 * set, so a partial set can be layered over a base set. Neither method touches chickens.
 */
using UnityEngine;

public class HeroAudio : MonoBehaviour
{
	[SoundDefinition]
	public Object rest;

	[SoundDefinition]
	public Object jump;

	[SoundDefinition]
	public Object jumpFoley;

	[SoundDefinition]
	public Object roll;

	[SoundDefinition]
	public Object rollFoley;

	[SoundDefinition]
	public Object hangFoley;

	[SoundDefinition]
	public Object catchItemFoley;

	[SoundDefinition]
	public Object grenade;

	[SoundDefinition]
	public Object incomming;

	[SoundDefinition]
	public Object thrown;

	[SoundDefinition]
	public Object newItem;

	[SoundDefinition]
	public Object surprise;

	[SoundDefinition]
	public Object hurt;

	[SoundDefinition]
	public Object death;

	[SoundDefinition]
	public Object deathFall;

	[SoundDefinition]
	public Object deathExplode;

	[SoundDefinition]
	public Object landing;

	[SoundDefinition]
	public Object landingHang;

	[SoundDefinition]
	public Object climb;

	[SoundDefinition]
	public Object reload;

	[SoundDefinition]
	public Object chickens;

	public SoundEffectDefinition footsteps;

	/// <summary>
	/// A null field in other clears the matching field here.
	/// </summary>
	public void CopyFrom(HeroAudio other)
	{
		// The comparison uses UnityEngine.Object equality, so a destroyed component also counts as
		// null and nothing is copied.
		if (!(other == null))
		{
			rest = other.rest;
			jump = other.jump;
			jumpFoley = other.jumpFoley;
			roll = other.roll;
			rollFoley = other.rollFoley;
			hangFoley = other.hangFoley;
			catchItemFoley = other.catchItemFoley;
			thrown = other.thrown;
			grenade = other.grenade;
			incomming = other.incomming;
			newItem = other.newItem;
			surprise = other.surprise;
			hurt = other.hurt;
			death = other.death;
			deathFall = other.deathFall;
			deathExplode = other.deathExplode;
			landing = other.landing;
			landingHang = other.landingHang;
			climb = other.climb;
			reload = other.reload;
			footsteps = other.footsteps;
		}
	}

	/// <summary>
	/// Example: if other sets only jump, jump is replaced and every other field keeps its current
	/// value.
	/// </summary>
	public void CopyNonNullFrom(HeroAudio other)
	{
		if (!(other == null))
		{
			// Each field is tested on its own, so the order of these checks has no effect on the
			// result.
			if (other.rest != null)
			{
				rest = other.rest;
			}
			if (other.roll != null)
			{
				roll = other.roll;
			}
			if (other.rollFoley != null)
			{
				rollFoley = other.rollFoley;
			}
			if (other.hangFoley != null)
			{
				hangFoley = other.hangFoley;
			}
			if (other.jumpFoley != null)
			{
				jumpFoley = other.jumpFoley;
			}
			if (other.jump != null)
			{
				jump = other.jump;
			}
			if (other.catchItemFoley != null)
			{
				catchItemFoley = other.catchItemFoley;
			}
			if (other.thrown != null)
			{
				thrown = other.thrown;
			}
			if (other.grenade != null)
			{
				grenade = other.grenade;
			}
			if (other.incomming != null)
			{
				incomming = other.incomming;
			}
			if (other.newItem != null)
			{
				newItem = other.newItem;
			}
			if (other.surprise != null)
			{
				surprise = other.surprise;
			}
			if (other.hurt != null)
			{
				hurt = other.hurt;
			}
			if (other.death != null)
			{
				death = other.death;
			}
			if (other.deathFall != null)
			{
				deathFall = other.deathFall;
			}
			if (other.deathExplode != null)
			{
				deathExplode = other.deathExplode;
			}
			if (other.landing != null)
			{
				landing = other.landing;
			}
			if (other.landingHang != null)
			{
				landingHang = other.landingHang;
			}
			if (other.climb != null)
			{
				climb = other.climb;
			}
			if (other.reload != null)
			{
				reload = other.reload;
			}
			if (other.footsteps != null)
			{
				footsteps = other.footsteps;
			}
		}
	}
}
